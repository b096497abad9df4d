/*
 * Turns picture files on disk into stored Photocopy records in two steps. GetPhotocopyFromPath
 * checks that the file exists and builds an unsaved Photocopy that points at it. SaveImages later
 * copies each such file into an entity folder of the file store and adds its record, then saves
 * all the records at once.
 */
using System.Collections.Generic;
using System.IO;
using IS.DaldeNia.Platform.Core.Data;
using IS.DaldeNia.Platform.DAL.Common;

namespace IS.DaldeNia.Platform.BLL.PhotocopyBLL
{
    public interface IPhotocopyBLL
    {
        /// <summary>
        /// The picture at path for an entity type, or null with the reason in message.
        /// </summary>
        Photocopy GetPhotocopyFromPath(string path, string entityTypeName, ref string message);

        /// <summary>
        /// Copies the pictures into the file store and records them for the entity.
        /// </summary>
        void SaveImages(List<Photocopy> photocopies, long entityId, string entityTypeName);
    }

    public class PhotocopyBLL : BaseBLL<Photocopy>, IPhotocopyBLL
    {
        private readonly IPlatformOptionDAO optionDao;

        public PhotocopyBLL(List<UserRights> userRights, UnitOfWorkBase uow, IPlatformOptionDAO optionDao)
            : base(userRights, uow)
        {
            this.optionDao = optionDao;
        }

        public Photocopy GetPhotocopyFromPath(string path, string entityTypeName, ref string message)
        {
            // A missing file is reported through message rather than an exception, so callers get
            // null and must check for it.
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                message = $"Не найден файл фотокопии '{path}'.";
                return null;
            }

            // Only SourcePath marks the file here; Entity_Id and FilePath are filled by
            // SaveImages, which copies from SourcePath.
            return new Photocopy { EntityTypeName = entityTypeName, FileName = Path.GetFileName(path), SourcePath = path };
        }

        public void SaveImages(List<Photocopy> photocopies, long entityId, string entityTypeName)
        {
            // Store root, then entity type, then id: entity 42 of type Person lands in
            // root/Person/42.
            var folder = Path.Combine(optionDao.FileStorePath, entityTypeName, entityId.ToString());
            Directory.CreateDirectory(folder);
            foreach (var photocopy in photocopies)
            {
                photocopy.Entity_Id = entityId;
                photocopy.EntityTypeName = entityTypeName;
                photocopy.FilePath = Path.Combine(folder, photocopy.FileName);
                // Overwrite is on, so a same-named file already stored for this entity is
                // replaced.
                File.Copy(photocopy.SourcePath, photocopy.FilePath, true);
                GetDAO<AbstractDAO<Photocopy>>().Add(photocopy);
            }

            // If a copy throws midway, this is never reached and no record is written, though
            // files already copied remain.
            uow.SaveChanges();
        }
    }
}
