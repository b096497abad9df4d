/*
 * Tells the add-mark request form which fields a region requires. A static table keyed by region
 * code holds one settings object per listed region. The factory keeps the region code it is given
 * and looks it up on each call. A region not found gets a fresh object in which every field is
 * optional.
 */
using System.Collections.Generic;

namespace IS.DaldeNia.Core.Configuration.NSI.AddMarkRequest
{
    /// <summary>
    /// How one field of the add-mark request form is shown.
    /// </summary>
    public class FieldDisplaySetting
    {
        /// <summary>
        /// False by default, so any new setting leaves its field optional.
        /// </summary>
        public bool IsRequired { get; set; }
    }

    /// <summary>
    /// The fields of the add-mark request form of a region.
    /// </summary>
    public class AddMarkRequestEditFormDisplaySettings
    {
        /// <summary>
        /// Each field starts with an optional setting of its own, so a region's initializer names
        /// only the fields it requires.
        /// </summary>
        public FieldDisplaySetting Weight { get; set; } = new FieldDisplaySetting();
        public FieldDisplaySetting Speed { get; set; } = new FieldDisplaySetting();
        public FieldDisplaySetting Length { get; set; } = new FieldDisplaySetting();
        public FieldDisplaySetting Width { get; set; } = new FieldDisplaySetting();
        public FieldDisplaySetting Height { get; set; } = new FieldDisplaySetting();
        public FieldDisplaySetting EngineModel { get; set; } = new FieldDisplaySetting();
        public FieldDisplaySetting EngineType { get; set; } = new FieldDisplaySetting();
        public FieldDisplaySetting Power { get; set; } = new FieldDisplaySetting();
        public FieldDisplaySetting Volume { get; set; } = new FieldDisplaySetting();
        public FieldDisplaySetting Certificate { get; set; } = new FieldDisplaySetting();
        public FieldDisplaySetting Issue { get; set; } = new FieldDisplaySetting();
        public FieldDisplaySetting IssueDate { get; set; } = new FieldDisplaySetting();
    }

    /// <summary>
    /// The form settings by region code; a region not listed requires none of these fields.
    /// </summary>
    public class AddMarkRequestEditFormDisplaySettingsFactory
    {
        /// <summary>
        /// One instance is shared by every required field of every region, so setting IsRequired on
        /// it at run time would change them all.
        /// </summary>
        private static readonly FieldDisplaySetting Required = new FieldDisplaySetting { IsRequired = true };

        /// <summary>
        /// Callers get these stored objects themselves, not copies, so they must treat them as
        /// read-only.
        /// </summary>
        private static readonly Dictionary<byte, AddMarkRequestEditFormDisplaySettings> Regions = new Dictionary<byte, AddMarkRequestEditFormDisplaySettings>
        {
            // The machine's size and speed.
            { 77, new AddMarkRequestEditFormDisplaySettings { Weight = Required, Speed = Required, Length = Required, Width = Required, Height = Required } },
            // The engine.
            { 50, new AddMarkRequestEditFormDisplaySettings { EngineModel = Required, EngineType = Required, Power = Required, Volume = Required } },
            // The certificate.
            { 78, new AddMarkRequestEditFormDisplaySettings { Certificate = Required, Issue = Required, IssueDate = Required } },
        };

        private readonly byte regionCode;

        public AddMarkRequestEditFormDisplaySettingsFactory(byte regionCode)
        {
            this.regionCode = regionCode;
        }

        public AddMarkRequestEditFormDisplaySettings GetDisplayFormSettings()
        {
            // Region 50, for instance, returns the stored object that requires the four engine
            // fields; region 1 gets a new object with every field optional.
            return Regions.TryGetValue(regionCode, out AddMarkRequestEditFormDisplaySettings settings)
                ? settings : new AddMarkRequestEditFormDisplaySettings();
        }
    }
}
