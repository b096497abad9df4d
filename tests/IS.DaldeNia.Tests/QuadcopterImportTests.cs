/*
 * Tests the import of a folder of plate recognition results through QuadcopterFileAdapter, and
 * later edits to the imported cars through QuadcopterCarBLL. The constructor does the whole
 * import. It reads each .xml Number, pairs it with a same-named .jpg, and saves a QuadcopterFile
 * named after the folder with one car per result. Plates are matched to a CarOperation, and
 * pictures are copied into the file store as Photocopy rows. Finally the processed files are moved
 * into a loaded_ subfolder. Each test gets its own temporary folder, which Dispose removes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IS.DaldeNia.BLL.NSI;
using IS.DaldeNia.BLL.NSI.Adapter;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Core.Data.DTO.NSI;
using IS.DaldeNia.DAL.Common;
using IS.DaldeNia.Platform.Core.Data;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace IS.DaldeNia.Tests
{
    public class QuadcopterImportTests : DatabaseTest, IDisposable
    {
        /// <summary>
        /// A fresh GUID parent per test instance keeps tests apart. The last segment becomes
        /// QuadcopterFile.Name, as asserted below.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "quadcopter-" + Guid.NewGuid().ToString("N"), "Полёт 7");

        void IDisposable.Dispose()
        {
            // Runs the base class's Dispose first, then deletes the whole GUID parent, not only
            // the named folder.
            Dispose();
            if (Directory.Exists(folder))
            {
                Directory.Delete(Path.GetDirectoryName(folder), true);
            }
        }

        /// <summary>
        /// Writes one recognition result per name (with its picture when asked) and returns the
        /// paths of the folder's files, as the caller lists them.
        /// </summary>
        private List<string> Folder(params (string Name, string Number, bool Picture)[] results)
        {
            Directory.CreateDirectory(folder);
            foreach (var result in results)
            {
                File.WriteAllText(Path.Combine(folder, result.Name + ".xml"), "<Result><Number>" + result.Number + "</Number></Result>");
                if (result.Picture)
                {
                    File.WriteAllBytes(Path.Combine(folder, result.Name + ".jpg"), new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
                }
            }
            // Sorting gives a stable order that matches the car order by Id in the assertions.
            return Directory.GetFiles(folder).OrderBy(x => x).ToList();
        }

        private CarOperation AddOperation(Inspectorate inspectorate, string seria, int number, int region, long? person_Id = null)
        {
            var operation = new CarOperation
            {
                Inspectorate_Id = inspectorate.Id, Person_Id = person_Id, OperationDate = new DateTime(2020, 1, 1),
                SeriaGRZ = seria, NumberGRZ = number, RegionNumberGRZ = region, IssuedGrz = number + seria + region
            };
            uow.Context.Add(operation);
            uow.SaveChanges();
            return operation;
        }

        [Fact]
        public void ImportSavesTheFolderWithItsMatchedCarsAndPicturesAndMovesItsFiles()
        {
            var inspectorate = AddInspectorate(5);
            SignIn(AddInspector(inspectorate, "Инспектор"));
            var operation = AddOperation(inspectorate, "АВ", 123, 77);
            // The first name is a date-time stamp that becomes the recognition time. "снимок"
            // cannot be parsed, so its car gets the import date and a warning. It also has no
            // picture, which adds a second warning.
            var paths = Folder(("20210305_143007", "123AB77", true), ("снимок", "45CE99", false));
            // One second of slack, since ImportDate may be truncated below this stamp.
            var before = DateTime.Now.AddSeconds(-1);

            var adapter = new QuadcopterFileAdapter(paths);

            Assert.True(adapter.ResultSave.IsSaved, adapter.ResultSave.Message);
            // The moved files go to "loaded_" plus the import time formatted as ddMMyyyyHHmmss.
            var loaded = Path.Combine(folder, "loaded_" + adapter.QuadcopterFile.ImportDate.Value.ToString("ddMMyyyyHHmmss"));
            var file = Read(db => db.Set<QuadcopterFile>().Include(x => x.QuadcopterCar).Single());
            Assert.Equal(("Полёт 7", inspectorate.Id), (file.Name, file.Inspectorate_Id));
            Assert.InRange(file.ImportDate.Value, before, DateTime.Now);
            var cars = file.QuadcopterCar.OrderBy(x => x.Id).ToList();
            Assert.Equal(2, cars.Count);
            // The Latin "AB" of the read plate is stored as the Cyrillic series "АВ" and so
            // matches the operation, while FullGRZText keeps the text as read.
            Assert.Equal(("АВ", 123, 77, "123AB77", operation.Id), (cars[0].SeriaGRZ, cars[0].NumberGRZ, cars[0].RegionNumberGRZ, cars[0].FullGRZText, cars[0].CarOperation_Id));
            Assert.Equal(new DateTime(2021, 3, 5, 14, 30, 7), cars[0].DistinctionDate);
            // UrlPhotocopy points at the picture after the move, inside the loaded folder.
            Assert.Equal(Path.Combine(loaded, "20210305_143007.jpg"), cars[0].UrlPhotocopy);
            Assert.True(File.Exists(cars[0].UrlPhotocopy));
            Assert.Equal(("СЕ", 45, 99, (long?)null), (cars[1].SeriaGRZ, cars[1].NumberGRZ, cars[1].RegionNumberGRZ, cars[1].CarOperation_Id));
            Assert.Equal(file.ImportDate, cars[1].DistinctionDate);
            Assert.Contains("У файла 'снимок.xml' некорректна дата распознавания ГРЗ, вместо неё будет использована дата импорта.", adapter.ResultSave.Message);
            Assert.Contains("Не найден файл фотокопии '" + Path.Combine(folder, "снимок.jpg") + "'.", adapter.ResultSave.Message);

            var photocopy = Read(db => db.Set<Photocopy>().Single());
            Assert.Equal((cars[0].Id, "QuadcopterCar"), (photocopy.Entity_Id, photocopy.EntityTypeName));
            // The store copy lives under FileStorePath, then QuadcopterCar, then the car id,
            // keeping the original file name.
            Assert.Equal(Path.Combine(new OptionDAO(uow).FileStorePath, "QuadcopterCar", cars[0].Id.ToString(), "20210305_143007.jpg"), photocopy.FilePath);
            Assert.True(File.Exists(photocopy.FilePath));

            // Every input file is moved: the loaded folder holds the same names and the source
            // folder keeps no files.
            Assert.Equal(paths.Select(Path.GetFileName), Directory.GetFiles(loaded).OrderBy(x => x).Select(Path.GetFileName));
            Assert.Empty(Directory.GetFiles(folder));
        }

        [Fact]
        public void CarEditsFindTheOperationArchiveAndReadTheftsAndOwner()
        {
            var inspectorate = AddInspectorate(5);
            SignIn(AddInspector(inspectorate, "Инспектор"));
            var person = new Person { Number = 42, PersonGroup_Id = 1, IsActive = true, Inspectorate_Id = inspectorate.Id };
            uow.Context.Add(person);
            uow.SaveChanges();
            var operation = AddOperation(inspectorate, "АВ", 123, 77, person.Id);
            // The car starts with region 78 and no operation, so it does not match the operation
            // registered under 77.
            var car = new QuadcopterCar { SeriaGRZ = "АВ", NumberGRZ = 123, RegionNumberGRZ = 78, FullGRZText = "123АВ78", DistinctionDate = new DateTime(2021, 3, 5) };
            uow.Context.Add(new QuadcopterFile { Name = "Полёт", ImportDate = new DateTime(2021, 3, 6), Inspectorate_Id = inspectorate.Id, QuadcopterCar = { car } });
            uow.Context.AddRange(
                new Stealing { CarOperation_Id = operation.Id, IssuedGrz = operation.IssuedGrz, DateStealing = new DateTime(2021, 1, 10) },
                new Stealing { IssuedGrz = operation.IssuedGrz, DateStealing = new DateTime(2021, 2, 20) },
                new Stealing { CarOperation_Id = operation.Id, IssuedGrz = operation.IssuedGrz, DateStealing = new DateTime(2021, 4, 1) });
            uow.SaveChanges();
            var bll = new QuadcopterCarBLL(rights, uow);
            var date = new DateTime(2021, 3, 5);

            // Changing the region to 77 rebuilds FullGRZText and finds the operation.
            bll.ChangeAndRefreshFind(new QuadcopterCarDTO { Id = car.Id, NumberGRZ = 123, SeriaGRZ = "АВ", RegionNumberGRZ = 77 }, date);
            bll.ChangeArchive(car.Id);

            var stored = Read(db => db.Set<QuadcopterCar>().Single());
            Assert.Equal((77, "123АВ77", operation.Id, (bool?)true), (stored.RegionNumberGRZ, stored.FullGRZText, stored.CarOperation_Id, stored.Archive));
            // The archive flag toggles between true and null, never false.
            bll.ChangeArchive(car.Id);
            Assert.Null(Read(db => db.Set<QuadcopterCar>().Single().Archive));

            var carView = bll.GetCarViewByQuadcopterCarId(stored.CarOperation_Id, date);
            Assert.Equal(operation.Id, carView.Id);
            // A null operation id gives an empty view with Id 0, not null.
            Assert.Equal(0, bll.GetCarViewByQuadcopterCarId(null, date).Id);
            // The latest theft on or before the date is chosen, found by IssuedGrz even without an
            // operation link.
            Assert.Equal(new DateTime(2021, 2, 20), bll.GetStealingByCarView(carView, date).DateStealing);
            // Before any theft, an empty Stealing with Id 0 is returned.
            Assert.Equal(0, bll.GetStealingByCarView(carView, new DateTime(2020, 12, 31)).Id);
            Assert.Equal(42, bll.GetPersonView(person.Id).Number);

            // Leaving out the region clears it, shortens the text to "123АВ" and drops the
            // operation link.
            bll.ChangeAndRefreshFind(new QuadcopterCarDTO { Id = car.Id, NumberGRZ = 123, SeriaGRZ = "АВ" }, date);
            stored = Read(db => db.Set<QuadcopterCar>().Single());
            Assert.Equal(((int?)null, "123АВ", (long?)null), (stored.RegionNumberGRZ, stored.FullGRZText, stored.CarOperation_Id));
        }

        [Fact]
        public void LatinSeriesOrAnEmptyPlateWarnsAndAPlateOfNoRegisteredCarHasNoOperation()
        {
            var inspectorate = AddInspectorate(5);
            SignIn(AddInspector(inspectorate, "Инспектор"));
            AddOperation(inspectorate, "АВ", 123, 77);

            // "QZ" has no Cyrillic counterpart, so it is kept as read with a warning. "AB"
            // converts, but no operation is registered with region 78. The empty number gives a
            // car with an empty series and a warning.
            var adapter = new QuadcopterFileAdapter(Folder(("20210305_143007", "123QZ77", true), ("20210305_143008", "123AB78", true), ("20210305_143009", "", false)));

            Assert.True(adapter.ResultSave.IsSaved, adapter.ResultSave.Message);
            Assert.Contains("В ГРЗ '123QZ77' серия содержит латинские символы, поиск по ГРЗ невозможен.", adapter.ResultSave.Message);
            Assert.Contains("Файл '" + Path.Combine(folder, "20210305_143009.xml") + "' не содержит ГРЗ.", adapter.ResultSave.Message);
            var cars = Read(db => db.Set<QuadcopterCar>().OrderBy(x => x.Id).ToList());
            Assert.Equal(new[] { "QZ", "АВ", "" }, cars.Select(x => x.SeriaGRZ));
            Assert.All(cars, x => Assert.Null(x.CarOperation_Id));
        }

        [Fact]
        public void FolderWithoutXmlIsNotSavedAndItsFilesStay()
        {
            SignIn(AddInspector(AddInspectorate(5), "Инспектор"));
            // Keeps only the .jpg path, so no result file is passed in.
            var paths = Folder(("20210305_143007", "123AB77", true)).Where(x => x.EndsWith(".jpg")).ToList();

            var adapter = new QuadcopterFileAdapter(paths);

            Assert.False(adapter.ResultSave.IsSaved);
            Assert.Equal("Директория не содержит файлов с расширением xml.", adapter.ResultSave.Message);
            // Nothing is saved: QuadcopterFile stays null, no row is written and the picture is
            // not moved.
            Assert.Null(adapter.QuadcopterFile);
            Assert.Equal(0, Read(db => db.Set<QuadcopterFile>().Count()));
            Assert.True(File.Exists(paths.Single()));
        }
    }
}
