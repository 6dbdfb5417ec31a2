// Stand-in for the maker's CIMAccessor library (Welbetor.IA.iPCS.ChronusENG.CIMAccessor.DataModel), which cannot be had:
// the data types that the add-on and the accessor service use.
namespace Welbetor.IA.iPCS.ChronusENG.CIMAccessor.DataModel
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    /// How much revision information a station is asked for.
    /// </summary>
    public enum AcquisitionMode
    {
        Latest,
        All,
        Normally,
    }

    /// <summary>
    /// Kind of additional data collected with the PC information.
    /// </summary>
    public enum AdditionalDataType
    {
        SystemDefined,
    }

    /// <summary>
    /// Id and name of an enum value; equal by id.
    /// </summary>
    /// <typeparam name="T">Enum type.</typeparam>
    [DataContract]
    public class EnumIdNamePair<T>
        where T : struct
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnumIdNamePair{T}"/> class.
        /// </summary>
        /// <param name="value">Enum value.</param>
        public EnumIdNamePair(T value)
        {
            this.Id = Convert.ToInt32(value);
            this.Name = value.ToString();
        }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Equal by id.
        /// </summary>
        /// <param name="obj">Other object.</param>
        /// <returns>True when both have the same id.</returns>
        public override bool Equals(object obj)
        {
            var other = obj as EnumIdNamePair<T>;
            return other != null && other.Id == this.Id;
        }

        /// <summary>
        /// Hash code of the id.
        /// </summary>
        /// <returns>Hash code.</returns>
        public override int GetHashCode()
        {
            return this.Id;
        }
    }

    /// <summary>
    /// Dictionary of strings that merges with another into a new one.
    /// </summary>
    /// <typeparam name="TSelf">Type of the merged dictionary.</typeparam>
    public class MergeableDictionary<TSelf> : Dictionary<string, string>
        where TSelf : MergeableDictionary<TSelf>, new()
    {
        /// <summary>
        /// Returns a new dictionary with this one's entries and the other's (the other's win).
        /// </summary>
        /// <param name="other">Other entries; may be null.</param>
        /// <returns>Both together.</returns>
        public TSelf Merge(IDictionary<string, string> other)
        {
            var merged = new TSelf();
            foreach (var pair in this)
            {
                merged[pair.Key] = pair.Value;
            }

            if (other != null)
            {
                foreach (var pair in other)
                {
                    merged[pair.Key] = pair.Value;
                }
            }

            return merged;
        }
    }

    /// <summary>
    /// Attachments (file name to content).
    /// </summary>
    public class AttachmentsDictionary : MergeableDictionary<AttachmentsDictionary>
    {
    }

    /// <summary>
    /// Data of an answer (name to XML or text).
    /// </summary>
    public class DataDictionary : MergeableDictionary<DataDictionary>
    {
    }
}
