namespace Autodesk.AutoCAD.Windows.BlockStream
{
    /// <summary>
    /// Shows a tab's onboarding page, with its prompt, or hides it (the action given).
    /// </summary>
    internal class BlockOnBoardingPageVisualSwitcher
    {
        protected BlockOnBoardingPageVisualSwitcher(Action<bool, string> action)
        {
            Action = action;
        }

        protected Action<bool, string> Action { get; }
    }
}

namespace Autodesk.AutoCAD.Windows.BlockStream.OnBoardingStateMachine
{
    /// <summary>
    /// Where a tab's onboarding stands: hidden while the tab is not shown, the page while the tab
    /// has no blocks, the blocks once it has.
    /// </summary>
    internal enum OnBoardingState
    {
        Hidden,
        Page,
        Blocks,
    }

    /// <summary>
    /// What the onboarding of a tab follows: the tab's source and texts, and whether the tab is
    /// shown. Every change asks the state machine to move on.
    /// </summary>
    internal class OnBoardingStateContext
    {
        OnBoardingStateMachine mMachine;

        public OnBoardingStateContext(BlockDataSource source, BlockUIData uiData, Action<bool, string> action)
        {
            Source = source;
            UIData = uiData;
            Action = action;
            if (source != null)
                source.DataUpdated += src => mMachine?.Evaluate();
        }

        public BlockDataSource Source { get; }
        public BlockUIData UIData { get; }
        public Action<bool, string> Action { get; }
        public bool IsVisible { get; private set; }

        public void setStateMachine(OnBoardingStateMachine machine)
        {
            mMachine = machine;
        }

        public void setVisibility(bool visible)
        {
            IsVisible = visible;
            mMachine?.Evaluate();
        }
    }

    /// <summary>
    /// Moves a tab's onboarding to the state its context calls for, showing the page with the
    /// tab's prompt on entering Page and hiding it on leaving.
    /// </summary>
    internal class OnBoardingStateMachine
    {
        readonly OnBoardingStateContext mContext;

        public OnBoardingStateMachine(OnBoardingStateContext context)
        {
            mContext = context;
        }

        public OnBoardingState State { get; private set; } = OnBoardingState.Hidden;

        public void Evaluate()
        {
            OnBoardingState next = !mContext.IsVisible ? OnBoardingState.Hidden
                : (mContext.Source == null || mContext.Source.BlockList.Count == 0) ? OnBoardingState.Page
                : OnBoardingState.Blocks;
            if (next == State)
                return;
            State = next;
            mContext.Action?.Invoke(next == OnBoardingState.Page, mContext.UIData?.EmptyPromptString);
        }
    }

    internal static class OnBoardingStateMachineFactory
    {
        public static OnBoardingStateContext createStateContext(BlockDataSource source, BlockUIData uiData, Action<bool, string> action)
        {
            return new OnBoardingStateContext(source, uiData, action);
        }
    }
}
