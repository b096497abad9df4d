using System;
using System.Collections.Generic;

namespace IS.DaldeNia.Platform.BLL.Infrastructure
{
    /// <summary>
    /// The item prepared for a save, with the errors that stop the save and the messages passed
    /// on to the caller.
    /// </summary>
    public class PrepareItemResult<T>
    {
        private readonly List<string> errors = new List<string>();
        private readonly List<string> messages = new List<string>();

        public T Item { get; set; }

        public bool IsSuccessPrepare
        {
            get { return errors.Count == 0; }
        }

        public string ErrorMessage
        {
            get { return string.Join(Environment.NewLine, errors); }
        }

        public string Message
        {
            get { return string.Join(Environment.NewLine, messages); }
        }

        public void AddError(string message)
        {
            errors.Add(message);
        }

        public void AddMessage(string message)
        {
            messages.Add(message);
        }
    }
}
