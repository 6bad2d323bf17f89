using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

using TORSATRA.Framework;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Configuration
{
    /// <summary>
    /// Contains options for the look of the current schedule.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public class ScheduleOptions
    {
        /// <summary>
        /// Show the employee code in the schedule.
        /// </summary>
        public bool ShowEmployeeCode;

        /// <summary>
        /// Serialize the state of this entity for remoting across sessions.
        /// </summary>
        /// <returns>XML serialized string.</returns>
        public static string Serialize(ScheduleOptions entity)
        {
            // Serialization errors are logged and give an empty string, not an exception.
            string xml = string.Empty;

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ScheduleOptions));
                StringWriter writer = new StringWriter();
                serializer.Serialize((TextWriter)writer, entity);
                xml = writer.ToString();
            }
            catch (InvalidOperationException ex)
            {
                Framework.EventManager.LogException(ex);
            }

            return xml;
        }

        /// <summary>
        /// Deserialize an XML serialized string into this entity for remoting across sessions.
        /// </summary>
        /// <param name="text">XML serialized string.</param>
        /// <returns>A deserialized ScheduleOptions entity.</returns>
        public static ScheduleOptions Deserialize(string text)
        {
            // Returns null when the XML cannot be read, so callers must check for null.
            ScheduleOptions entity = null;

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ScheduleOptions));
                StringReader reader = new StringReader(text);
                XmlReaderSettings settings = new XmlReaderSettings();
                // DTDs are prohibited and no resolver is set, so the XML cannot load external
                // entities.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                XmlReader xmlReader = XmlReader.Create(reader, settings);
                entity = (ScheduleOptions)serializer.Deserialize(xmlReader);
            }
            catch (InvalidOperationException ex)
            {
                Framework.EventManager.LogException(ex);
            }

            return entity;
        }
    }
}
