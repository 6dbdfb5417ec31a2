// Stand-in for the CIM Agent core (Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService.DataModel), which cannot be had:
// the revisions, patches and licences that an add-on answers.
namespace Welbetor.IA.iPCS.ChronusENG.CIMAgent.Core.AgentService.DataModel
{
    using System;
    using System.Collections.Generic;
    using Welbetor.IA.iPCS.ChronusENG.CIMAccessor;

    /// <summary>
    /// Items of a product with the result of their collection.
    /// </summary>
    /// <typeparam name="T">Item type.</typeparam>
    public interface IProductData<T>
    {
        /// <summary>
        /// Gets the result of the collection.
        /// </summary>
        AgentResult Result { get; }

        /// <summary>
        /// Gets the items.
        /// </summary>
        IList<T> Items { get; }

        /// <summary>
        /// Adds an item.
        /// </summary>
        /// <param name="data">Item.</param>
        void AddData(T data);
    }

    /// <summary>
    /// Revisions of a product.
    /// </summary>
    public interface IRevisionsData : IProductData<RevisionData>
    {
    }

    /// <summary>
    /// Patches of a product.
    /// </summary>
    public interface IPatchesData : IProductData<PatchData>
    {
    }

    /// <summary>
    /// Licences (names) of a product for a station.
    /// </summary>
    public interface ILicensesData : IProductData<string>
    {
        /// <summary>
        /// Gets the product name.
        /// </summary>
        string Product { get; }

        /// <summary>
        /// Gets the station name.
        /// </summary>
        string Station { get; }

        /// <summary>
        /// Gets a value indicating whether only the licences of old revisions apply.
        /// </summary>
        bool OnlyOldLicense { get; }
    }

    /// <summary>
    /// Items of a product with the result of their collection.
    /// </summary>
    /// <typeparam name="T">Item type.</typeparam>
    public class ProductData<T> : IProductData<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProductData{T}"/> class.
        /// </summary>
        /// <param name="result">Result of the collection.</param>
        public ProductData(AgentResult result)
        {
            this.Result = result;
            this.Items = new List<T>();
        }

        /// <see cref="IProductData{T}.Result"/>
        public AgentResult Result { get; private set; }

        /// <see cref="IProductData{T}.Items"/>
        public IList<T> Items { get; private set; }

        /// <see cref="IProductData{T}.AddData"/>
        public void AddData(T data)
        {
            this.Items.Add(data);
        }
    }

    /// <summary>
    /// Revisions of a product.
    /// </summary>
    public class RevisionsData : ProductData<RevisionData>, IRevisionsData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RevisionsData"/> class.
        /// </summary>
        /// <param name="result">Result of the collection.</param>
        public RevisionsData(AgentResult result)
            : base(result)
        {
        }
    }

    /// <summary>
    /// Patches of a product.
    /// </summary>
    public class PatchesData : ProductData<PatchData>, IPatchesData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PatchesData"/> class.
        /// </summary>
        /// <param name="result">Result of the collection.</param>
        public PatchesData(AgentResult result)
            : base(result)
        {
        }
    }

    /// <summary>
    /// Licences (names) of a product for a station.
    /// </summary>
    public class LicensesData : ProductData<string>, ILicensesData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicensesData"/> class.
        /// </summary>
        /// <param name="result">Result of the collection.</param>
        /// <param name="product">Product name.</param>
        /// <param name="station">Station name.</param>
        /// <param name="onlyOldLicense">Whether only the licences of old revisions apply.</param>
        public LicensesData(AgentResult result, string product, string station, bool onlyOldLicense)
            : base(result)
        {
            this.Product = product;
            this.Station = station;
            this.OnlyOldLicense = onlyOldLicense;
        }

        /// <see cref="ILicensesData.Product"/>
        public string Product { get; private set; }

        /// <see cref="ILicensesData.Station"/>
        public string Station { get; private set; }

        /// <see cref="ILicensesData.OnlyOldLicense"/>
        public bool OnlyOldLicense { get; private set; }
    }

    /// <summary>
    /// Revision of a product.
    /// </summary>
    public class RevisionData
    {
        /// <summary>
        /// Gets or sets the product type.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the installed revision.
        /// </summary>
        public string Revision { get; set; }

        /// <summary>
        /// Gets or sets the revision of the CIM function.
        /// </summary>
        public string CIMRevision { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether revision information can be collected.
        /// </summary>
        public bool IsEnableRevInf { get; set; }
    }

    /// <summary>
    /// Patch of a product.
    /// </summary>
    public class PatchData
    {
        /// <summary>
        /// Gets or sets the product name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the patch version.
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the install date.
        /// </summary>
        public DateTime InstallDate { get; set; }
    }
}
