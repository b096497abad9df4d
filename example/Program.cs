/*
 * One unit of work is shared by the DAOs and the BLLs, so the rows saved early on are seen by the
 * later steps. The main inspectorate and its inspector are created only when they are missing, so
 * repeated runs reuse them. Current must be set before the BLL calls, which come after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IS.DaldeNia.BLL.NSI;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.BLL.Param;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.Core.Data.Enum;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.DAL.Common;

// The calls a web page of the registry makes: sign in, save and list reference entries, validate a request.
UnitOfWork.CreateSchema();
var rights = new List<UserRights>();

using (var uow = new UnitOfWork(false))
{
    var inspectorates = new InspectorateDAO(uow);
    // GetAll loads every inspectorate, and the search for code 0 runs in memory.
    var main = inspectorates.GetAll().FirstOrDefault(x => x.Code == 0);
    if (main == null)
    {
        // Create has already added the entity to the unit of work, so SaveChanges stores it and
        // gives it the Id used below.
        main = inspectorates.Create();
        main.Code = 0;
        main.Name = "Главная инспекция";
        uow.SaveChanges();
    }

    var inspectors = new InspectorDAO(uow);
    var inspector = inspectors.GetByInspectorateId(main.Id).FirstOrDefault();
    if (inspector == null)
    {
        inspector = inspectors.Create();
        inspector.FullName = "Петров Пётр Петрович";
        inspector.Inspectorate_Id = main.Id;
        inspector.IsActive = true;
        uow.SaveChanges();
    }

    // The same empty rights list is handed to Current and to every BLL.
    Current.Inspector = inspector;
    Current.UserRights = rights;

    var abbreviations = new AbbreviationBLL(rights, uow);
    foreach (var name in new[] { "СМ", "ГРЗ" })
    {
        var saved = abbreviations.SaveWithPrepareItem(new Abbreviation { Name = name }, ExecuteType.Add, new QueryParamDeserialize(""), new BaseParamValidate());
        Console.WriteLine($"Сохранено «{name}»: {saved.IsSaved} {saved.Message}");
    }

    var list = abbreviations.GetData(new BaseQueryParam { sort = "Name", limit = 10 }, out var listArgs).Cast<Abbreviation>();
    Console.WriteLine($"Сокращения ({listArgs["total"]}): {string.Join(", ", list.Select(x => x.Name))}");

    // Name is left empty, so the printed result shows how validation handles a missing name.
    var request = new AddMarkRequest { Name = "", CarName = "Трактор", MoverType_Id = 1 };
    var result = new AddMarkRequestEditBLL(rights, uow).IsValidate(request, new BaseParamValidate());
    Console.WriteLine($"Заявка на марку: {result.IsValidate} {result.Message}");
}
