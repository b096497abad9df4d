/*
 * Imports one folder of plate-recognition XML files as a QuadcopterFile record with one
 * QuadcopterCar per XML file, then moves the folder's files into a timestamped subfolder. The list
 * constructor drives the whole flow. CreateItem builds the object graph through
 * ConvertToDomainObject and saves it. Only when the save succeeds does MoveFile relocate the files
 * and rewrite the saved photo paths. Plate text comes from GetNumberGRZByPath and is split by
 * ParseNumber.
 */
using IS.DaldeNia.BLL.NSI.Interface;
using IS.DaldeNia.Core.Data;
using IS.DaldeNia.Platform.BLL;
using IS.DaldeNia.Platform.BLL.Param;
using IS.DaldeNia.Platform.Common;
using IS.DaldeNia.Platform.Core.Data.Enum;
using IS.DaldeNia.Platform.DAL.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace IS.DaldeNia.BLL.NSI.Adapter
{
    public class QuadcopterFileAdapter
    {

        /// <summary>
        /// Assigned only inside the QuadcopterFileBLL getter, so it is null until that getter runs;
        /// MoveFile commits through it and must therefore run after CreateItem.
        /// </summary>
        protected DAL.Common.UnitOfWork unitOfWork;
        protected QuadcopterFileBLL quadcopterFileBLL;
        protected QuadcopterFileBLL QuadcopterFileBLL
        {
            get
            {
                if (quadcopterFileBLL == null)
                    quadcopterFileBLL = new QuadcopterFileBLL(Platform.DAL.Common.Current.UserRights, unitOfWork = new DAL.Common.UnitOfWork(false));
                return quadcopterFileBLL;
            }
        }

        /// <summary>
        /// Built by ConvertToDomainObject; its ImportDate also names the folder that MoveFile
        /// creates.
        /// </summary>
        public QuadcopterFile QuadcopterFile;
        /// <summary>
        /// Starts unsaved. CreateItem replaces it, and MoveFile reads the saved file from its Item.
        /// </summary>
        public ResultSave ResultSave = new ResultSave();

        protected QuadcopterCarBLL quadcopterCarBLL;
        protected QuadcopterCarBLL QuadcopterCarBLL
        {
            get
            {
                if(quadcopterCarBLL == null)
                    quadcopterCarBLL = new QuadcopterCarBLL(Platform.DAL.Common.Current.UserRights, new DAL.Common.UnitOfWork(false));
                return quadcopterCarBLL;
            }
        }

        /// <summary>
        /// Created lazily as GetXmlFile; being protected, a derived class can assign another loader
        /// before the first read.
        /// </summary>
        protected IGetXmlFile getXmlFile;
        protected IGetXmlFile GetXmlFile
        {
            get
            {
                if (getXmlFile == null)
                    getXmlFile = new GetXmlFile();
                return getXmlFile;
            }
        }

        public QuadcopterFileAdapter()
        { }
        public QuadcopterFileAdapter(List<string> filePath)
        {
            // The filter keeps any path containing ".xml" anywhere, but MoveFile still receives
            // every path, so photos and other files move too.
            CreateItem(filePath.Where(x => x.Contains(".xml")).ToList());
            if (ResultSave.IsSaved)
                MoveFile(filePath, QuadcopterFile.ImportDate.Value);
        }

        protected void CreateItem(List<string> absPath)
        {
            if (absPath.Count > 0)
            {
                string message = "";
                ConvertToDomainObject(absPath, out message);
                // The save result replaces ResultSave, and the date-parse warning is appended to
                // its message afterwards.
                ResultSave = QuadcopterFileBLL.SaveWithPrepareItem(QuadcopterFile, ExecuteType.Add, new QueryParamDeserialize(""), new BaseParamValidate());
                if (!string.IsNullOrWhiteSpace(message))
                    ResultSave.Message += message;
            }
            else
                ResultSave = new ResultSave { IsSaved = false, Message = "Директория не содержит файлов с расширением xml." };
        }

        protected void MoveFile(List<string> paths, DateTime importDate)
        {
            // For example, a/b/x.jpg becomes a/b/loaded_<ddMMyyyyHHmmss>/x.jpg, with the stamp
            // taken from the import date.
            string folderName = Path.DirectorySeparatorChar + "loaded_" + importDate.ToString("ddMMyyyyHHmmss");
            // The folder is created only under the first path's directory, and each path gets the
            // folder inserted before its own file name.
            string tempDir = paths.First().Substring(0, (paths.First().LastIndexOf(Path.DirectorySeparatorChar)))
                + folderName;

            if (!Directory.Exists(tempDir))
                Directory.CreateDirectory(tempDir);

            foreach (string path in paths)
                File.Move(path, path.Insert(path.LastIndexOf(Path.DirectorySeparatorChar), folderName));

            // The saved cars' photo paths follow their photos into the new folder.
            foreach (QuadcopterCar car in ((QuadcopterFile)ResultSave.Item).QuadcopterCar)
                car.UrlPhotocopy = car.UrlPhotocopy.Insert(car.UrlPhotocopy.LastIndexOf(Path.DirectorySeparatorChar), folderName);
            // Commits the rewritten UrlPhotocopy values through the unit of work that
            // QuadcopterFileBLL created.
            unitOfWork.SaveChanges();
        }

        protected void ConvertToDomainObject(List<string> absPaths, out string message)
        {
            message = "";
            // Parent of a file path is its containing folder, so files in /data/Batch 7/ give the
            // name "Batch 7".
            string nameQuadcopterFile = new DirectoryInfo(absPaths.First()).Parent.Name;
            List<QuadcopterCar> quadcopterCars = new List<QuadcopterCar>();

            QuadcopterFile = new QuadcopterFile { Name = nameQuadcopterFile.Trim(), ImportDate = DateTime.Now,
                QuadcopterCar = quadcopterCars
            };

            foreach(string absPath in absPaths)
            {
                string fullGRZText = GetNumberGRZByPath(absPath);
                object[] numbers = ParseNumber(fullGRZText);
                string fileName = absPath.Substring(absPath.LastIndexOf(Path.DirectorySeparatorChar) + 1);
                DateTime distinctionDate = new DateTime();
                try
                {
                    // Positions 0-3, 4-5 and 6-7 give year, month and day; position 8 is skipped;
                    // 9-14 give hour, minute and second. A name like yyyyMMdd_HHmmss.xml fits this
                    // layout.
                    distinctionDate = new DateTime(
                        Convert.ToInt32(fileName.Substring(0, 4)),
                        Convert.ToInt32(fileName.Substring(4, 2)),
                        Convert.ToInt32(fileName.Substring(6, 2)),
                        Convert.ToInt32(fileName.Substring(9, 2)),
                        Convert.ToInt32(fileName.Substring(11, 2)),
                        Convert.ToInt32(fileName.Substring(13, 2)));
                }
                catch
                {
                    // Any failure, whether a short name, non-digits or an impossible date, lands
                    // here. Each failing file replaces the message, so the last one is reported.
                    message = "У файла '" + fileName + "' некорректна дата распознавания ГРЗ, вместо неё будет использована дата импорта.";
                    distinctionDate = QuadcopterFile.ImportDate.Value;
                }

                // The photo is expected beside the XML with the same name and a .jpg extension.
                quadcopterCars.Add(new QuadcopterCar
                {
                    SeriaGRZ = numbers[1].ToString(),
                    NumberGRZ = numbers[0] != null ? Convert.ToInt32(numbers[0]) : default(int?),
                    RegionNumberGRZ = numbers[2] != null ? Convert.ToInt32(numbers[2]) : default(int?),
                    UrlPhotocopy = absPath.Replace(".xml", ".jpg"),
                    QuadcopterFile = QuadcopterFile,
                    QuadcopterFile_Id = QuadcopterFile.Id,
                    DistinctionDate = distinctionDate,
                    FullGRZText = fullGRZText
                });
            }
        }

        /// <summary>
        /// The result is ordered as number, series, region code, which is the index order
        /// ConvertToDomainObject reads. For "123AB45", "AB" is transliterated as the series, 45 is
        /// the code and 123 is the number. Null or blank input gives nulls and an empty series.
        /// </summary>
        protected object[] ParseNumber(string fullNumber)
        {
            int? civilCode = null, numberAuto = null;
            string series = string.Empty;

            if (!string.IsNullOrWhiteSpace(fullNumber))
            {
                if (fullNumber.Length >= 4 && fullNumber.Substring(fullNumber.Length - 4, 2).All(char.IsLetter))
                    series = fullNumber.Substring(fullNumber.Length - 4, 2).TranslitToCyrillic();

                int result;
                if (fullNumber.Length >= 2 && int.TryParse(fullNumber.Substring(fullNumber.Length - 2, 2), out result))
                    civilCode = result;

                // The number part is everything before the last four characters; it is left null
                // if that part is not a whole integer.
                if (fullNumber.Length > 4 && int.TryParse(fullNumber.Substring(0, fullNumber.Length - 4), out result))
                    numberAuto = result;
            }

            return new object[] { numberAuto, series, civilCode };
        }

        /// <summary>
        /// Returns null when there is no Number tag. An empty tag falls back to the text between
        /// the first and last double quote in its markup, which is taken to hold the plate in an
        /// attribute; with no such pair the plate stays empty.
        /// </summary>
        protected string GetNumberGRZByPath(string path)
        {
            // Only the first Number element in the document is used.
            XmlNodeList tagNumber = GetXmlFile.GetByPath(path).GetElementsByTagName("Number");
            if (tagNumber.Count == 0)
                return null;

            var result = tagNumber[0].InnerText;
            var outerText = tagNumber[0].OuterXml;
            if (string.IsNullOrWhiteSpace(result) && outerText.LastIndexOf('"') > outerText.IndexOf('"'))
            {
                // For example, <Number v="123AB45"/> yields 123AB45.
                result = outerText.Substring(outerText.IndexOf('"') + 1, outerText.LastIndexOf('"') - outerText.IndexOf('"') - 1);
            }
            return result;
        }
    }
}
