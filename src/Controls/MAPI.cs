/*
 * Collects recipients and attachments as marshalable structs. SendMailPopup copies each list into
 * an unmanaged array, points a MapiMessage at the two arrays and calls MAPISendMail so the user
 * sees the message before sending. The arrays are freed afterwards even if the call throws. The
 * lists are never cleared, so a second send from the same instance includes everything added
 * before.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace SymeTra.Controls
{
    /// <summary>
    /// Opens the default mail program's new-message window through Simple MAPI, holding the
    /// recipients and attachments added before SendMailPopup.
    /// </summary>
    public class MAPI
    {
        private const int MAPI_LOGON_UI = 0x1;
        private const int MAPI_DIALOG = 0x8;
        private const int MAPI_TO = 1;
        private List<MapiRecipDesc> recipients = new List<MapiRecipDesc>();
        private List<MapiFileDesc> attachments = new List<MapiFileDesc>();

        /// <summary>
        /// A class passed by value to MAPISendMail is marshalled as a pointer to this sequential
        /// layout. The field order and types must stay as they are to match the native message
        /// descriptor.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        /// <summary>
        /// Strings are marshalled as ANSI pointers because of CharSet.Ansi; changing the field
        /// order would misplace them in the native recipient array.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int entryIdSize;
            public IntPtr entryId;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string pathName;
            public string fileName;
            public IntPtr fileType;
        }

        [DllImport("mapi32.dll")]
        private static extern int MAPISendMail(IntPtr session, IntPtr uiParam, MapiMessage message, int flags, int reserved);

        public void AddAttachment(string path)
        {
            // Position -1 leaves the attachment's place in the text to the mail program.
            attachments.Add(new MapiFileDesc { position = -1, pathName = path, fileName = Path.GetFileName(path) });
        }

        public void AddRecipientTo(string address)
        {
            // The "SMTP:" prefix gives MAPI the address type, while the bare address is what the
            // user sees as the name.
            recipients.Add(new MapiRecipDesc { recipClass = MAPI_TO, name = address, address = "SMTP:" + address });
        }

        public void SendMailPopup(string subject, string body)
        {
            // recipCount and fileCount must equal the lengths of the arrays built below, which
            // holds because both come from the same lists.
            MapiMessage message = new MapiMessage { subject = subject, noteText = body, recipCount = recipients.Count, fileCount = attachments.Count };
            message.recips = toMemory(recipients);
            message.files = toMemory(attachments);
            try
            {
                // A zero session asks MAPI for a temporary one; MAPI_LOGON_UI allows a logon
                // prompt and MAPI_DIALOG opens the message window instead of sending directly.
                MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
            }
            finally
            {
                // The counts are read from the lists again; they are unchanged since toMemory, so
                // every element written is also destroyed.
                freeMemory<MapiRecipDesc>(message.recips, recipients.Count);
                freeMemory<MapiFileDesc>(message.files, attachments.Count);
            }
        }

        /// <summary>
        /// Lays the structs out one after another in unmanaged memory, as MAPI reads its arrays.
        /// </summary>
        private static IntPtr toMemory<T>(List<T> items) where T : struct
        {
            if (items.Count == 0)
                return IntPtr.Zero;
            // Uses the unmanaged size, not the managed one, so element i starts at memory + i *
            // size; for example, element 2 starts at 2 * size.
            int size = Marshal.SizeOf<T>();
            IntPtr memory = Marshal.AllocHGlobal(size * items.Count);
            for (int i = 0; i < items.Count; i++)
                Marshal.StructureToPtr(items[i], memory + i * size, false);
            return memory;
        }

        private static void freeMemory<T>(IntPtr memory, int count) where T : struct
        {
            if (memory == IntPtr.Zero)
                return;
            // DestroyStructure frees the ANSI strings that StructureToPtr allocated for each
            // element; FreeHGlobal alone would leave them allocated.
            for (int i = 0; i < count; i++)
                Marshal.DestroyStructure<T>(memory + i * Marshal.SizeOf<T>());
            Marshal.FreeHGlobal(memory);
        }
    }
}
