/*
 * Exception for editor settings that are not allowed; it offers the four usual constructors,
 * including the protected one that serialization uses to rebuild an instance.
 */
using System;
using System.Runtime.Serialization;

namespace Telerik.Windows.Controls.UI
{
    [Serializable]
    public class NotAllowedEditorSettingsException : Exception
    {
        public NotAllowedEditorSettingsException(string message)
            : base(message)
        {
        }

        public NotAllowedEditorSettingsException()
            : base()
        {
        }

        protected NotAllowedEditorSettingsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public NotAllowedEditorSettingsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

    }
}
