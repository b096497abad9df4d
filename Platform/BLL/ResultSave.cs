using System.Collections.Generic;
using IS.DaldeNia.Platform.BLL.Common;

namespace IS.DaldeNia.Platform.BLL
{
    public enum MessageType
    {
        Warning,
        Error
    }

    /// <summary>
    /// The outcome of a save or a delete: failures come back here, not as exceptions.
    /// </summary>
    public class ResultSave
    {
        public bool IsSaved { get; set; }
        public string Message { get; set; }
        public object Item { get; set; }

        /// <summary>
        /// The questions the caller has to answer yes before the save can go through.
        /// </summary>
        public List<QuestionMessage> Questions { get; set; } = new List<QuestionMessage>();

        public void SetError(string message)
        {
            IsSaved = false;
            Message = message;
        }
    }
}
