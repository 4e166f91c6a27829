// Stand-in for the Outlook object model (Microsoft.Office.Interop.Outlook): Outlook is a host program
// and no registry serves its interop. The interfaces hold the members that the add-in calls; the
// plain classes below them are what a host (stubs/OutlookHost) creates.
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Microsoft.Office.Interop.Outlook
{
    #region Interfaces that the add-in uses

    public interface _Application
    {
        Inspector ActiveInspector();
    }

    public interface Inspector
    {
    }

    public interface _MailItem
    {
        Attachments Attachments { get; }

        string Body { get; set; }

        string HTMLBody { get; set; }
    }

    public interface MailItem : _MailItem
    {
    }

    public interface _AppointmentItem
    {
        Attachments Attachments { get; }

        string Body { get; set; }
    }

    public interface AppointmentItem : _AppointmentItem
    {
    }

    public interface _MeetingItem
    {
        Attachments Attachments { get; }

        string Body { get; set; }
    }

    public interface MeetingItem : _MeetingItem
    {
    }

    public interface Attachments : IEnumerable
    {
        int Count { get; }

        Attachment this[int index] { get; }

        Attachment Add(object Source, object Type, object Position, object DisplayName);
    }

    public interface Attachment
    {
        string FileName { get; }
    }

    #endregion Interfaces that the add-in uses

    #region Plain classes

    public class PlainApplication : _Application
    {
        /// <summary>
        /// The open item's window; null when none is open.
        /// </summary>
        public Inspector CurrentInspector { get; set; }

        public Inspector ActiveInspector()
        {
            return CurrentInspector;
        }
    }

    public class PlainInspector : Inspector
    {
        public PlainInspector(object item)
        {
            CurrentItem = item;
        }

        public object CurrentItem { get; private set; }
    }

    public class PlainItem
    {
        public PlainItem()
        {
            Body = "";
            Attachments = new PlainAttachments();
        }

        public string Body { get; set; }

        public Attachments Attachments { get; private set; }
    }

    public class PlainMailItem : PlainItem, MailItem
    {
        public PlainMailItem(bool html)
        {
            HTMLBody = "";
            BodyFormat = html ? 2 : 1;
        }

        /// <summary>
        /// Body and HTMLBody are stored apart and neither one changes BodyFormat here; in Outlook,
        /// setting HTMLBody also rewrites Body and makes the item HTML.
        /// </summary>
        public string HTMLBody { get; set; }

        /// <summary>
        /// 1 is plain text, 2 is HTML, 3 is rich text, as Outlook counts them.
        /// </summary>
        public int BodyFormat { get; set; }
    }

    public class PlainAppointmentItem : PlainItem, AppointmentItem
    {
    }

    public class PlainMeetingItem : PlainItem, MeetingItem
    {
    }

    public class PlainAttachments : Attachments
    {
        private readonly List<Attachment> attachments = new List<Attachment>();

        public int Count
        {
            get { return attachments.Count; }
        }

        public Attachment this[int index]
        {
            // Index 0 is the first attachment in this stub; Outlook's Attachments collection
            // counts from 1.
            get { return attachments[index]; }
        }

        /// <summary>
        /// Attaches a copy of the file Source, shown under DisplayName.
        /// </summary>
        public Attachment Add(object Source, object Type, object Position, object DisplayName)
        {
            // Type and Position are ignored and the file is always copied and appended; Outlook
            // honours Type, which can also ask for a link or an embedded item.
            Attachment attachment = new PlainAttachment((string)Source, DisplayName as string);
            attachments.Add(attachment);
            return attachment;
        }

        public IEnumerator GetEnumerator()
        {
            return attachments.GetEnumerator();
        }
    }

    public class PlainAttachment : Attachment
    {
        public PlainAttachment(string source, string displayName)
        {
            FileName = Path.GetFileName(source);
            DisplayName = displayName ?? FileName;
            Content = File.ReadAllBytes(source);
        }

        public string FileName { get; private set; }

        public string DisplayName { get; private set; }

        public byte[] Content { get; private set; }
    }

    #endregion Plain classes
}
