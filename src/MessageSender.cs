/*
 * Passes a tagMessageInfo to subscribers. SendMassage wraps it in NewMessageEventArgs and raises
 * m_newMessage synchronously on the caller's thread. It does nothing when no handler is attached.
 */
using System;

namespace Lorraria.DMM
{
    struct tagMessageInfo
    {
        private int m_nFlag;
        public int Flag
        {
            get { return m_nFlag; }
            set { m_nFlag = value; }
        }
        private int m_nPosition;
        public int Position
        {
            get { return m_nPosition; }
            set { m_nPosition = value; }
        }
        private string m_strData;
        public string Data
        {
            get { return m_strData; }
            set { m_strData = value; }
        }
    }

    class NewMessageEventArgs : EventArgs
    {
        /// <summary>
        /// tagMessageInfo is a struct, so this field holds a copy of the value passed in.
        /// </summary>
        public tagMessageInfo m_Info;

        public NewMessageEventArgs(tagMessageInfo Info)
        {
            m_Info = Info;
        }
    }

    class MessageManager
    {
        public event EventHandler<NewMessageEventArgs> m_newMessage;
        protected virtual void OnNewMessage (NewMessageEventArgs e)
        {
            // The null check skips raising the event when there are no subscribers, which would
            // otherwise throw.
            if (m_newMessage != null)
            {
                m_newMessage(this, e);
            }
        }

        public void SendMassage(tagMessageInfo Info)
        {
            OnNewMessage(new NewMessageEventArgs(Info));
        }
    }
}
