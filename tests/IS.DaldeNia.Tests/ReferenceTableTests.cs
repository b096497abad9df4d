using System.Linq;
using IS.DaldeNia.BLL.NSI;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.Infrastructure.ParamQuery;
using IS.DaldeNia.Platform.BLL.Param;
using IS.DaldeNia.Platform.Core.Data.Enum;
using IS.DaldeNia.Platform.Core.Data.Infrastructure.ParamQuery;
using Xunit;

namespace IS.DaldeNia.Tests
{
    public class ReferenceTableTests : DatabaseTest
    {
        [Fact]
        public void AbbreviationIsSavedAndListedByTheMainInspectorate()
        {
            SignIn(AddInspector(AddInspectorate(0), "Главный"));
            var bll = new AbbreviationBLL(rights, uow);

            var second = bll.SaveWithPrepareItem(new Abbreviation { Name = "ТС", FullName = "Транспортное средство" }, ExecuteType.Add, new QueryParamDeserialize(""), new BaseParamValidate());
            var first = bll.SaveWithPrepareItem(new Abbreviation { Name = "СМ", FullName = "Самоходная машина" }, ExecuteType.Add, new QueryParamDeserialize(""), new BaseParamValidate());

            Assert.True(second.IsSaved, second.Message);
            Assert.True(first.IsSaved, first.Message);
            var list = bll.GetData(new BaseQueryParam { sort = "Name" }, out var args).Cast<Abbreviation>().ToList();
            Assert.Equal(new[] { "СМ", "ТС" }, list.Select(x => x.Name));
            Assert.Equal(2, args["total"]);
            Assert.Equal(2, Read(db => db.Set<Abbreviation>().Count()));
        }

        [Fact]
        public void AbbreviationChangeByAnotherInspectorateIsRefused()
        {
            AddInspectorate(0);
            SignIn(AddInspector(AddInspectorate(12), "Районный"));

            var result = new AbbreviationBLL(rights, uow).SaveWithPrepareItem(new Abbreviation { Name = "ТС" }, ExecuteType.Add, new QueryParamDeserialize(""), new BaseParamValidate());

            Assert.False(result.IsSaved);
            Assert.Equal(new Platform.BLL.Validate.OnlyMainInspectorateValidateRightItem().GetErrorMessage(), result.Message);
            Assert.Equal(0, Read(db => db.Set<Abbreviation>().Count()));
        }
    }
}
