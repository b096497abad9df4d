using System;
using System.IO;
using System.Linq;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;
using Microsoft.EntityFrameworkCore;

namespace IS.DaldeNia.DAL.Common
{
    /// <summary>
    /// The platform's options; the file store is the folder of the setting DALDENIA_FILES.
    /// </summary>
    public class OptionDAO : AbstractDAO, IPlatformOptionDAO
    {
        public OptionDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }

        public string FileStorePath
        {
            get
            {
                return Environment.GetEnvironmentVariable("DALDENIA_FILES")
                    ?? Path.Combine(Path.GetTempPath(), "daldenia-files");
            }
        }
    }

    /// <summary>
    /// The options of the signed-in inspector.
    /// </summary>
    public class UserOptionDAO : AbstractDAO<UserOption>
    {
        public UserOptionDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }

        /// <summary>
        /// The inspector's option; one never set reads as an empty value.
        /// </summary>
        public UserOption GetCurrentUserOption(string optionCode)
        {
            return Set.FirstOrDefault(x => x.Inspector_Id == Current.Inspector_Id && x.Code == optionCode)
                ?? new UserOption { Inspector_Id = Current.Inspector_Id ?? 0, Code = optionCode, ValueData = string.Empty };
        }
    }

    public interface IAutoCompleteDAO
    {
        /// <summary>
        /// Loads the stored values, so that AddValue can tell which ones are new.
        /// </summary>
        void Load();

        /// <summary>
        /// Adds a value of a type for an inspector (null: shared) unless it is already stored;
        /// with isSave it is stored at once.
        /// </summary>
        void AddValue(long? inspectorId, string value, long autoCompleteTypeId, bool isSave);
    }

    public class AutoCompleteDAO : AbstractDAO<AutoComplete>, IAutoCompleteDAO
    {
        public AutoCompleteDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }

        protected override IQueryable<AutoComplete> Filter(IQueryable<AutoComplete> query, Platform.Core.Data.Infrastructure.ParamQuery.BaseQueryParam param)
        {
            var typeId = (param as Core.Data.Infrastructure.ParamQuery.NSI.AutoCompleteQueryParam)?.Type_Id;
            query = base.Filter(query, param);
            return typeId.HasValue ? query.Where(x => x.AutoCompleteType_Id == typeId) : query;
        }

        public void Load()
        {
            Set.Load();
        }

        public void AddValue(long? inspectorId, string value, long autoCompleteTypeId, bool isSave)
        {
            if (Set.Local.Any(x => x.Inspector_Id == inspectorId && x.AutoCompleteType_Id == autoCompleteTypeId && x.ValueData == value))
            {
                return;
            }

            Set.Add(new AutoComplete { Inspector_Id = inspectorId, AutoCompleteType_Id = autoCompleteTypeId, ValueData = value });
            if (isSave)
            {
                _unitOfWork.SaveChanges();
            }
        }
    }

    public interface IAutoCompleteTypeDAO
    {
        /// <summary>
        /// The type with the code, or null.
        /// </summary>
        AutoCompleteType GetByCode(string code);
    }

    public class AutoCompleteTypeDAO : AbstractDAO<AutoCompleteType>, IAutoCompleteTypeDAO
    {
        public AutoCompleteTypeDAO(UnitOfWorkBase uow)
            : base(uow)
        {
        }

        public AutoCompleteType GetByCode(string code)
        {
            return Set.FirstOrDefault(x => x.Code == code);
        }
    }
}
