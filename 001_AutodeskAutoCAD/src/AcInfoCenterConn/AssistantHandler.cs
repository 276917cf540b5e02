using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Internal.InfoCenter;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    /// <summary>
    /// Decides whether the info center shows the assistant button. The CAD manager setting
    /// CadManagerControl\InfoCenter\EnableAssistant (default on) turns it off; Init reads it once
    /// the toolbar exists and reports the result through AssistantSupportChanged, also to a
    /// subscriber that comes after Init.
    /// </summary>
    internal class AssistantHandler
    {
        public static AssistantHandler Instance { get; } = new AssistantHandler();

        EventHandler mAssistantSupportChanged;
        bool mInitialized;

        public event EventHandler AssistantSupportChanged
        {
            add
            {
                mAssistantSupportChanged += value;
                if (mInitialized)
                    value(this, EventArgs.Empty);
            }
            remove { mAssistantSupportChanged -= value; }
        }

        public bool Enabled { get; private set; }

        public void Init(InfoToolbar toolbar, ProductInfo productInfo)
        {
            if (toolbar == null)
                return;
            string keyName = HostApplicationServices.Current.MachineRegistryProductRootKey;
            using (RegistryKey prodKey = Registry.LocalMachine.OpenSubKey(keyName))
            {
                Enabled = (int)RibbonUtil.ReadProperty(prodKey, "CadManagerControl\\InfoCenter", "EnableAssistant", 1) != 0;
            }
            mInitialized = true;
            mAssistantSupportChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
