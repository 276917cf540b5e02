/*
 * Sets up onboarding for the recent-blocks tab by building a state context and a state machine
 * around it. It links the two in both directions and registers the context with
 * SyncYourBlockHelper under kRecentTab. Tab visibility changes are then forwarded to that context.
 */
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows.BlockStream.OnBoardingStateMachine;

namespace Autodesk.AutoCAD.Windows.BlockStream;
internal class RecentBlockOnBoardingSwitcher : BlockOnBoardingPageVisualSwitcher
{
    private OnBoardingStateMachine.OnBoardingStateMachine? m_stateMachine;
    private OnBoardingStateContext? m_stateContext;
    public RecentBlockOnBoardingSwitcher(Action<bool, string> action, 
        BlockDataSource? src, BlockUIData? ui_data) : base(action)
    {
        m_stateContext = OnBoardingStateMachineFactory.createStateContext(src, ui_data, action);
        m_stateMachine = new OnBoardingStateMachine.OnBoardingStateMachine(m_stateContext);


        // The context gets its back-reference only after the machine has been built from it.
        m_stateContext.setStateMachine(m_stateMachine);
        Internal.SyncYourBlockHelper.setStateContext(Internal.OnBoardingStateContextEnum.kRecentTab, m_stateContext);
    }

    public void onRecentTabDisplayed(bool bVisibility)
    {
        m_stateContext?.setVisibility(bVisibility);
    }

}
