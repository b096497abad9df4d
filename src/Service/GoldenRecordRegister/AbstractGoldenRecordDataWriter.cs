using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.BLL.NSI.Service.GoldenRecordRegister
{
    /// <summary>
    /// Абстрактный класс - шаблон для записи данных в поток
    /// </summary>
    public abstract class AbstractGoldenRecordDataWriter<T> where T : class
    {
        /// <summary>
        /// UnitOfWork
        /// </summary>
        private UnitOfWorkBase uow;

        /// <summary>
        /// The private constructor forces derived writers to supply a unit of work.
        /// </summary>
        private AbstractGoldenRecordDataWriter() { }

        /// <summary>
        /// Конструктор с параметрами.
        /// </summary>
        /// <param name="uow">UnitOfWork(должен передоваться объект созданный в вызывающем слое)</param>
        public AbstractGoldenRecordDataWriter(UnitOfWorkBase uow)
        {
            this.uow = uow;
        }

        /// <summary>
        /// Получить заголовок таблицы.
        /// </summary>
        protected abstract string GetDataHeader();

        /// <summary>
        /// Получить sql запрос необходимый для формирования данных.
        /// </summary>
        protected abstract string GetSqlQuery();

        /// <summary>
        /// Проверить поля элемента на наличие(остальные поля валидируются в соответствующем DAO классе).
        /// </summary>
        protected abstract void CheckRequeredFields(T item);

        /// <summary>
        /// Записать данные в поток
        /// </summary>        
        /// <param name="sw">Объект для записи в поток</param>
        /// <param name="items">Список данных для записи</param>
        protected abstract void WriteData(StreamWriter sw, List<T> items);

        /// <summary>
        /// Сообщение об ошибке
        /// </summary>
        protected virtual string ErrorMessage
        {
            get
            {
                return "Ошибка при записи данных в поток.";
            }
        }

        /// <summary>
        /// Публичный метод записи данных в поток.
        /// </summary>
        public void WriteData(StreamWriter sw)
        {
            // Every row is validated before anything is written, so one bad row stops the write
            // before any output.
            try
            {
                List<T> result = GetData();

                foreach (var item in result)
                {
                    CheckRequeredFields(item);
                }

                WriteData(sw, result);
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception that carries only ErrorMessage plus
                // the inner message; the original type and stack are lost.
                throw new Exception($"{ErrorMessage}{Environment.NewLine}{ex.Message}");
            }
        }


        /// <summary>
        /// Получить данные для вставки в поток
        /// </summary>
        /// <returns>объект содержит данные для вставки в поток</returns>
        protected List<T> GetData()
        {
            // An empty or null query yields no rows. The query text is requested twice, so derived
            // classes should return the same text each time.
            if (!string.IsNullOrEmpty(GetSqlQuery()))
            {
                return uow.ExecuteQuery<T>(GetSqlQuery()).ToList();
            }

            return new List<T>();
        }

        /// <summary>
        /// Оставить только цифровое значение
        /// </summary>
        /// <param name="string"> Строка для обработки</param>
        protected string HandleDigitalString(string @string)
        {
            // Only a string made wholly of ASCII-style digits survives; for example "0123" stays
            // as it is, while "12a" and " 12" give null.
            if (string.IsNullOrWhiteSpace(@string))
            {
                return null;
            }

            Regex regex = new Regex("^\\d+$");
            if (!regex.IsMatch(@string))
            {
                return null;
            }

            return @string;
        }

        /// <summary>
        ///Привести объект в пригодный для экспорта в CSV вид(обрезать табуляцию, исправить экранирование к символам)
        /// </summary>        
        /// <param name="item">Объект для обработки</param>
        protected void PrepareItem(T item)
        {
            //Получить все поля типа string
            PropertyInfo[] properties = typeof(T)
                .GetProperties()
                .Where(x => x.PropertyType == typeof(string) && x.CanWrite && x.CanRead)
                .ToArray();

            //Установить обработанное значение в поле
            foreach (var property in properties)
            {
                // This changes every readable and writable string property of the item in place.
                property.SetValue(item, BringToCSVStandart((string)property.GetValue(item, null)), null);
            }
        }

        /// <summary>
        /// Привести строку в пригодный для экспорта в CSV вид(обрезать табуляцию, исправить экранирование к символам)
        /// </summary>
        /// <param name="string">Строка для обработки</param>
        protected string BringToCSVStandart(string @string)
        {
            // Blank text becomes null, so an empty field and a missing field look the same in the
            // output.
            if (string.IsNullOrWhiteSpace(@string))
            {
                return null;
            }

            // Line breaks are removed, not replaced, so "a\r\nb" becomes "ab".
            @string = @string.Replace(Environment.NewLine, string.Empty).Replace("\n", string.Empty).Trim();

            // A value containing a comma, quote or backslash is wrapped in quotes, quotes are
            // doubled and backslashes are doubled. For example, a"b becomes "a""b".
            if (@string.Any(x => x.Equals(',') || x.Equals('\"') || x.Equals('\\')))
            {
                @string = "\"" + @string.Replace("\"", "\"\"").Replace("\\", "\\\\") + "\"";
            }

            return @string;
        }
    }
}
