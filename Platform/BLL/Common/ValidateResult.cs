using System;
using System.Collections.Generic;

namespace IS.DaldeNia.Platform.BLL.Common
{
    /// <summary>
    /// The outcome of a validation: errors clear IsValidate, warnings keep it, and questions wait
    /// for the caller's answer.
    /// </summary>
    public class ValidateResult
    {
        public bool IsValidate { get; set; }
        public string Message { get; set; }
        public MessageType MessageType { get; set; }
        public List<QuestionMessage> Questions { get; } = new List<QuestionMessage>();

        /// <summary>
        /// The caller's answers by question id, taken from the validation parameters.
        /// </summary>
        public Dictionary<int, bool> Answers { get; set; }

        public void AddError(string message)
        {
            AddError(message, MessageType.Error);
        }

        public void AddError(string message, MessageType messageType)
        {
            IsValidate = false;
            MessageType = messageType;
            Append(message);
        }

        public void AddWarning(string message, MessageType messageType)
        {
            if (IsValidate)
            {
                MessageType = messageType;
            }
            Append(message);
        }

        /// <summary>
        /// Asks the caller to confirm; a question the caller has already answered yes is not asked
        /// again.
        /// </summary>
        public void AddQuestion(int questionId, string text, bool defaultAnswer, string method)
        {
            ValidateResultCheckQuery.IsTrueAnswerOrAddQuestion(this,
                new QuestionMessage(questionId, text) { DefaultAnswer = defaultAnswer, Method = method });
        }

        private void Append(string message)
        {
            Message = string.IsNullOrEmpty(Message) ? message : Message + Environment.NewLine + message;
        }
    }

    /// <summary>
    /// A question to the user; Method names the step that asked it.
    /// </summary>
    public class QuestionMessage
    {
        public QuestionMessage(int id, string text)
        {
            Id = id;
            Text = text;
        }

        public int Id { get; }
        public string Text { get; }
        public bool DefaultAnswer { get; set; }
        public string Method { get; set; }
    }

    public static class ValidateResultCheckQuery
    {
        /// <summary>
        /// True when the caller answered the question yes; otherwise the question is added to the
        /// result, which stops a save until it is answered.
        /// </summary>
        public static bool IsTrueAnswerOrAddQuestion(ValidateResult validateResult, QuestionMessage question)
        {
            if (validateResult.Answers != null && validateResult.Answers.TryGetValue(question.Id, out bool answer) && answer)
            {
                return true;
            }

            validateResult.Questions.Add(question);
            return false;
        }
    }
}
