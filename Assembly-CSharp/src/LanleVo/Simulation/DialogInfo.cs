/*
 * Holds the list of text messages an object shows, plus a mode that says when they are shown. A
 * temporary message list with its own mode can be laid over the stored ones. While that list is
 * non-null, both Messages and DialogInfoType return the temporary values. EditSave and EditLoad
 * use one field order and Save and Load use another, and Load accepts older save versions through
 * fallbacks.
 */
using System.Collections.Generic;

namespace LanleVo.Simulation
{
    [System.Serializable]
    public class DialogInfo
    {
        private List<string> _messages;
        private DialogInfoType _dialogInfoType;

        /// <summary>
        /// While non-null, these override the stored messages and type; ClearTempDialog nulls only
        /// the list, and that is enough to switch both getters back.
        /// </summary>
        private List<string> _tempMessages;
        private DialogInfoType _tempDialogInfoType;

        public DialogInfo()
        {
            _messages = new List<string>();
            _dialogInfoType = DialogInfoType.ShowOnMouseover;
        }

        public List<string> Messages
        {
            get
            {
                if (_tempMessages != null)
                {
                    return _tempMessages;
                }
                return _messages;
            }
        }

        public DialogInfoType DialogInfoType
        {
            get
            {
                if (_tempMessages != null)
                {
                    return _tempDialogInfoType;
                }
                return _dialogInfoType;
            }
        }

        public void SetDialogInfoType(DialogInfoType type)
        {
            _dialogInfoType = type;
        }

        public void SetTempDialog(List<string> messages, DialogInfoType type)
        {
            _tempMessages = messages;
            _tempDialogInfoType = type;
        }

        public void ClearTempDialog()
        {
            _tempMessages = null;
        }

        /// <summary>
        /// Writes through the public getters, so an active temporary dialog is what gets written.
        /// Field order is type, count, then messages, which is the reverse of Save.
        /// </summary>
        public void EditSave(Serializer serializer)
        {
            serializer.Add((int)DialogInfoType);
            serializer.Add(Messages.Count);
            foreach (string message in Messages)
            {
                serializer.Add(message);
            }
        }

        public void EditLoad(Serializer serializer)
        {
            _dialogInfoType = (DialogInfoType) serializer.GetInt();

            int messageCount = serializer.GetInt();
            // Replaces the list before the loop. The loop adds through Messages, which returns
            // this new list only while no temporary list is set.
            _messages = new List<string>(messageCount);
            for (int i = 0; i < messageCount; ++i)
            {
                Messages.Add(serializer.GetString());
            }
        }

        /// <summary>
        /// Writes the stored fields directly, ignoring any temporary dialog; Load must read the
        /// count, the messages and then the type in this order.
        /// </summary>
        public void Save(Serializer serializer)
        {
            serializer.Add(_messages.Count);
            foreach (string message in _messages)
            {
                serializer.Add(message);
            }
            serializer.Add((int)_dialogInfoType);
        }

        public void Load(Serializer serializer)
        {
            // Saves older than this version have no messages, so the existing list is kept.
            if (serializer.SaveVersion >= SaveVersion.AddedMessageSavingToSignPosts)
            {
                int messageCount = serializer.GetInt();
                _messages = new List<string>(messageCount);
                for (int i = 0; i < messageCount; ++i)
                {
                    Messages.Add(serializer.GetString());
                }
            }

            if (serializer.SaveVersion >= SaveVersion.DialogShowTypeAdded)
            {
                _dialogInfoType = (DialogInfoType) serializer.GetInt();
            }
            else if (serializer.SaveVersion >= SaveVersion.AddedShowAlwaysToSignPost)
            {
                bool showAlways = serializer.GetBoolean();
                _dialogInfoType = showAlways ? DialogInfoType.ShowAlways : DialogInfoType.ShowOnMouseover;
            }
        }
    }
}
