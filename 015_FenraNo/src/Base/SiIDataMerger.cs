using System;

namespace FenraNo.Base
{
    /// <summary>
    /// Merges the members of data objects into one dynamic object.
    /// </summary>
    public interface SiIDataMerger
    {
        /// <summary>
        /// The merged (dynamic) object.
        /// </summary>
        object Data { get; }

        /// <summary>
        /// Prepares the dynamic object for data of the given type.
        /// </summary>
        void Initialize(Type dataType);

        /// <summary>
        /// Copies the members of the data object into the dynamic object.
        /// </summary>
        void Update(object info);
    }
}
