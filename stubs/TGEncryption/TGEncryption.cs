// Stand-in for the outside TGEncryption library, which can't be had here. It does no
// decryption: Decrypt reads the file as plain UTF-8 text and reports its progress through
// EncryptionEvent the way the callers expect. No cipher, no key.
using System;
using System.IO;
using System.Text;

namespace TGEncryption
{
    public class TGEncryption
    {
        public delegate void EncryptionEventHandler(object sender, EncryptionEventArgs e);

        public event EncryptionEventHandler EncryptionEvent;

        public class EncryptionEventArgs : EventArgs
        {
            private int count;
            private int totalcount;

            public EncryptionEventArgs(int count, int totalcount)
            {
                this.count = count;
                this.totalcount = totalcount;
            }

            public int Count { get { return count; } }

            public int TotalCount { get { return totalcount; } }
        }

        /// <summary>
        /// Reads the file as UTF-8 text without its byte-order mark. The event is raised with
        /// Count 0 and the byte count as TotalCount, then with Count equal to TotalCount.
        /// </summary>
        public string Decrypt(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            OnEncryptionEvent(0, data.Length);

            string text;
            using (StreamReader sr = new StreamReader(new MemoryStream(data), new UTF8Encoding(false), true))
            {
                text = sr.ReadToEnd();
            }

            OnEncryptionEvent(data.Length, data.Length);
            return text;
        }

        private void OnEncryptionEvent(int count, int totalcount)
        {
            if (EncryptionEvent != null)
            {
                EncryptionEvent(this, new EncryptionEventArgs(count, totalcount));
            }
        }
    }
}
