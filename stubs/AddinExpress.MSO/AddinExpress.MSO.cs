// Stand-in for Add-in Express (AddinExpress.MSO), which is commercial and not served: the types and
// members that AddinModule uses, plain, and the public methods by which a host (stubs/OutlookHost)
// loads a module and raises its startup, its item events and its ribbon buttons' clicks.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;

namespace AddinExpress.MSO
{
    #region Enums, delegates and event arguments

    public enum ADXOfficeHostApp
    {
        ohaOutlook
    }

    /// <summary>
    /// The Office ribbons a control is shown on, as flags.
    /// </summary>
    [Flags]
    public enum ADXRibbons : long
    {
    }

    public enum ADXRibbonXControlSize
    {
        Regular,
        Large
    }

    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);

    public delegate void ADXOlItem_EventHandler(object sender, object item);

    public delegate void ADXOlItemSend_EventHandler(object sender, ADXOlItemSendEventArgs e);

    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);

    public class ADXOlItemSendEventArgs : EventArgs
    {
        public ADXOlItemSendEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; private set; }
    }

    public interface IRibbonControl
    {
        string Id { get; }
    }

    #endregion Enums, delegates and event arguments

    #region Add-in module

    public class ADXAddinModule : Component
    {
        /// <summary>
        /// Where Outlook looks for the add-ins it loads, one key a ProgId.
        /// </summary>
        public const string OutlookAddinsKey = @"Software\Microsoft\Office\Outlook\Addins";

        public ADXAddinModule()
        {
            CurrentInstance = this;
        }

        public static ADXAddinModule CurrentInstance { get; private set; }

        public string AddinName { get; set; }

        public ADXOfficeHostApp SupportedApps { get; set; }

        /// <summary>
        /// The host's application object, handed in by the host that loads the module.
        /// </summary>
        public object HostApplication { get; set; }

        public event ADXEvents_EventHandler AddinStartupComplete;

        public virtual IContainer GetContainer()
        {
            return null;
        }

        public virtual void UninstallControls()
        {
        }

        /// <summary>
        /// Raised by the host once it has loaded the module.
        /// </summary>
        public void RaiseAddinStartupComplete()
        {
            AddinStartupComplete?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Records the add-in where Outlook finds it: LoadBehavior 3 (load at startup), and the
        /// class and the assembly that hold it.
        /// </summary>
        public static void ADXRegister(Type t)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(OutlookAddinsKey + @"\" + Marshal.GenerateProgIdForType(t)))
            {
                key.SetValue("LoadBehavior", 3);
                key.SetValue("Class", t.FullName);
                key.SetValue("CodeBase", t.Assembly.Location);
            }
        }

        public static void ADXUnregister(Type t)
        {
            Registry.CurrentUser.DeleteSubKeyTree(OutlookAddinsKey + @"\" + Marshal.GenerateProgIdForType(t), false);
        }
    }

    public class ADXOutlookAppEvents : Component
    {
        public ADXOutlookAppEvents(IContainer container)
        {
            container.Add(this);
        }

        public event ADXOlItemSend_EventHandler ItemSend;

        public event ADXOlItem_EventHandler ItemLoad;

        public void RaiseItemLoad(object item)
        {
            ItemLoad?.Invoke(this, item);
        }

        public void RaiseItemSend(object item)
        {
            ItemSend?.Invoke(this, new ADXOlItemSendEventArgs(item));
        }
    }

    #endregion Add-in module

    #region Ribbon

    public class ADXRibbonControl : Component
    {
        public ADXRibbonControl(IContainer container)
        {
            container.Add(this);
            Controls = new List<ADXRibbonControl>();
        }

        public string Id { get; set; }

        public string Caption { get; set; }

        public ADXRibbons Ribbons { get; set; }

        public Color ImageTransparentColor { get; set; }

        public List<ADXRibbonControl> Controls { get; private set; }
    }

    public class ADXRibbonTab : ADXRibbonControl
    {
        public ADXRibbonTab(IContainer container) : base(container)
        {
        }
    }

    public class ADXRibbonGroup : ADXRibbonControl
    {
        public ADXRibbonGroup(IContainer container) : base(container)
        {
        }
    }

    public class ADXRibbonSeparator : ADXRibbonControl
    {
        public ADXRibbonSeparator(IContainer container) : base(container)
        {
        }
    }

    public class ADXRibbonButton : ADXRibbonControl, IRibbonControl
    {
        public ADXRibbonButton(IContainer container) : base(container)
        {
            Enabled = true;
            Visible = true;
        }

        public int Image { get; set; }

        public ImageList ImageList { get; set; }

        public ADXRibbonXControlSize Size { get; set; }

        public bool Enabled { get; set; }

        public bool Visible { get; set; }

        public event ADXRibbonOnAction_EventHandler OnClick;

        /// <summary>
        /// Raised by the host when the user clicks the button; a hidden or disabled one can't be.
        /// </summary>
        public void Click()
        {
            if (Enabled && Visible)
            {
                OnClick?.Invoke(this, this, false);
            }
        }
    }

    #endregion Ribbon
}
