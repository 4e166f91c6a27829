// Stand-in for Outlook, the host program that loads the add-in: with /register or /unregister and an
// assembly it does what COM registration does; started plainly it loads the add-ins registered under
// Outlook's add-in key, shows their ribbon buttons, opens new items in the stand-in object model and
// sends them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;

namespace OutlookHost
{
    public class OutlookHost : Form
    {
        #region Private member variables

        private readonly PlainApplication application = new PlainApplication();
        private readonly List<ADXAddinModule> modules = new List<ADXAddinModule>();
        private readonly Dictionary<Button, ADXRibbonButton> ribbon = new Dictionary<Button, ADXRibbonButton>();
        private readonly FlowLayoutPanel ribbonPanel = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 70 };
        private readonly TextBox itemView = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both };
        private PlainItem openItem;

        #endregion Private member variables

        #region Start

        [STAThread]
        private static void Main(string[] args)
        {
            if (args.Length == 2 && (args[0] == "/register" || args[0] == "/unregister"))
            {
                Register(Assembly.LoadFrom(args[1]), args[0] == "/register" ? typeof(ComRegisterFunctionAttribute) : typeof(ComUnregisterFunctionAttribute));
                return;
            }
            Application.EnableVisualStyles();
            Application.Run(new OutlookHost());
        }

        /// <summary>
        /// Calls each registration function of the assembly's types with its type, as COM
        /// registration does.
        /// </summary>
        private static void Register(Assembly assembly, Type function)
        {
            foreach (Type type in assembly.GetExportedTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static).Where(m => m.IsDefined(function, false)))
                {
                    method.Invoke(null, new object[] { type });
                    Console.WriteLine("{0}: {1}", function == typeof(ComRegisterFunctionAttribute) ? "Registered" : "Unregistered", type.FullName);
                }
            }
        }

        public OutlookHost()
        {
            Text = "Outlook (stand-in)";
            ClientSize = new Size(760, 420);
            FlowLayoutPanel itemPanel = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 36 };
            AddButton(itemPanel, "New HTML mail", () => Open(new PlainMailItem(true)));
            AddButton(itemPanel, "New plain-text mail", () => Open(new PlainMailItem(false)));
            AddButton(itemPanel, "New appointment", () => Open(new PlainAppointmentItem()));
            AddButton(itemPanel, "New meeting", () => Open(new PlainMeetingItem()));
            AddButton(itemPanel, "Send", Send);
            Controls.Add(itemView);
            Controls.Add(itemPanel);
            Controls.Add(ribbonPanel);
            LoadAddins();
        }

        /// <summary>
        /// Loads each add-in that Outlook's add-in key holds with LoadBehavior 3, hands it the
        /// application and raises its startup.
        /// </summary>
        private void LoadAddins()
        {
            // Only the current user's hive is read here; Outlook also loads add-ins listed under
            // the same key in the local machine hive.
            using (RegistryKey addins = Registry.CurrentUser.OpenSubKey(ADXAddinModule.OutlookAddinsKey))
            {
                foreach (string progId in addins == null ? new string[0] : addins.GetSubKeyNames())
                {
                    using (RegistryKey addin = addins.OpenSubKey(progId))
                    {
                        // Only LoadBehavior 3 loads here; Outlook also honours other values, such
                        // as 9 for loading on demand.
                        if (!3.Equals(addin.GetValue("LoadBehavior")))
                        {
                            continue;
                        }
                        string codeBase = (string)addin.GetValue("CodeBase");
                        // What the add-in's assembly names is found beside it.
                        AppDomain.CurrentDomain.AssemblyResolve += (sender, e) =>
                        {
                            string path = Path.Combine(Path.GetDirectoryName(codeBase), new AssemblyName(e.Name).Name + ".dll");
                            return File.Exists(path) ? Assembly.LoadFrom(path) : null;
                        };
                        // The class is found from the key's CodeBase and Class values and created
                        // directly; Outlook creates an add-in through COM from its ProgId.
                        Type type = Assembly.LoadFrom(codeBase).GetType((string)addin.GetValue("Class"));
                        ADXAddinModule module = (ADXAddinModule)Activator.CreateInstance(type);
                        module.HostApplication = application;
                        modules.Add(module);
                        foreach (ADXRibbonButton button in module.GetContainer().Components.OfType<ADXRibbonButton>())
                        {
                            ribbon.Add(AddButton(ribbonPanel, button.Caption, button.Click), button);
                        }
                        module.RaiseAddinStartupComplete();
                    }
                }
            }
            itemView.Text = modules.Count == 0 ? "No add-in is registered." : "Loaded: " + string.Join(", ", modules.Select(m => m.AddinName));
            RefreshRibbon();
        }

        #endregion Start

        #region Items

        private void Open(PlainItem item)
        {
            openItem = item;
            application.CurrentInspector = new PlainInspector(item);
            RaiseOnEvents(events => events.RaiseItemLoad(item));
            ShowItem("Open");
        }

        private void Send()
        {
            if (openItem != null)
            {
                RaiseOnEvents(events => events.RaiseItemSend(openItem));
                ShowItem("Sent");
                openItem = null;
                application.CurrentInspector = null;
            }
        }

        private void RaiseOnEvents(Action<ADXOutlookAppEvents> raise)
        {
            foreach (ADXAddinModule module in modules)
            {
                foreach (ADXOutlookAppEvents events in module.GetContainer().Components.OfType<ADXOutlookAppEvents>())
                {
                    raise(events);
                }
            }
        }

        private void ShowItem(string state)
        {
            PlainMailItem mail = openItem as PlainMailItem;
            itemView.Text = string.Format("{0}: {1}{2}{2}{3}{2}{2}Attachments: {4}",
                state,
                mail == null ? openItem.GetType().Name.Replace("Plain", "") : (mail.BodyFormat == 2 ? "HTML mail" : "plain-text mail"),
                Environment.NewLine,
                mail != null && mail.BodyFormat == 2 ? mail.HTMLBody : openItem.Body,
                string.Join(", ", openItem.Attachments.Cast<PlainAttachment>().Select(a => a.DisplayName + " (" + a.Content.Length + " bytes)")));
        }

        #endregion Items

        #region Ribbon

        private Button AddButton(Control panel, string caption, Action click)
        {
            Button button = new Button { Text = caption, AutoSize = true };
            button.Click += (sender, e) =>
            {
                try
                {
                    click();
                }
                catch (System.Exception caught)
                {
                    Console.WriteLine("{0}: {1}", caption, caught.Message);
                }
                if (openItem != null)
                {
                    ShowItem("Open");
                }
                RefreshRibbon();
            };
            panel.Controls.Add(button);
            return button;
        }

        private void RefreshRibbon()
        {
            foreach (KeyValuePair<Button, ADXRibbonButton> pair in ribbon)
            {
                pair.Key.Enabled = pair.Value.Enabled;
                pair.Key.Visible = pair.Value.Visible;
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            foreach (ADXAddinModule module in modules)
            {
                module.UninstallControls();
                module.Dispose();
            }
            base.OnFormClosed(e);
        }

        #endregion Ribbon
    }
}
