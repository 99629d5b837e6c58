using FenraNo.Base;
using FenraNo.Diagnostics;
using System;
using System.Collections.Generic;

namespace FenraNo.SelectionList
{
    public class SiCSelectionListItemDynamicModel : SiCSelectionListItemModel
    {
        #region inner properties
        private SiIDataMerger _dynamicObject = null;
        private Type _initType = null;
        #endregion

        #region public properties
        /// <summary>
        /// Type with which was this object initialized.
        /// </summary>
        public Type InitType
        {
            get { return _initType;  }
        }

        public SiIDataMerger DynamicObject
        {
            get
            {
                if (_dynamicObject == null)
                    _dynamicObject = new SiCDynamicObject();

                return _dynamicObject;
            }
        }
        #endregion

        #region constructors
        /// <summary>
        /// Construtor. Delayed initialization.
        /// </summary>
        public SiCSelectionListItemDynamicModel()
        {
        }

        /// <summary>
        /// Constructor with a given dynamic object.
        /// </summary>
        public SiCSelectionListItemDynamicModel(SiIDataMerger dynamicObject)
        {
            _dynamicObject = dynamicObject;
        }

        /// <summary>
        /// Constructor with immediate initialization.
        /// </summary>
        public SiCSelectionListItemDynamicModel(Type infoTypeForInit)
        {
            Initialize(infoTypeForInit);
        }
        #endregion

        #region public methods
        /// <summary>
        /// Initializes dynamic object by type setting bindable properties.
        /// </summary>
        public void Initialize(Type dataType)
        {
            if (dataType == null)
                throw new ArgumentNullException("dataType");

            if (_initType == dataType)
            {
                if (SiCLogger.IsDevelopmentLoggingEnabled)
                    SiCDebugHelper.WarningWithSource(new SiCCallSiteInfo(), this, "Model is already initialized");

                return;
            }
            
            if (_initType != null)
                throw new ArgumentException("dataType <> _initType");

            _initType = dataType;

            InitializeOverride(dataType);
        }

        /// <summary>
        /// Initialize internal data.
        /// </summary>
        /// <param name="dataType"> Type of data.</param>
        protected virtual void InitializeOverride(Type dataType)
        {
            DynamicObject.Initialize(dataType);
        }

        /// <summary>
        /// Updates items representation.
        /// </summary>
        /// <param name="info"> Source data.</param>
        protected internal override void Update(object info)
        {
            DynamicObject.Update(info);

            IsSelected = (bool)GetProperty(Data.SiCSelectableItemNotifyObject.IsSelectedPropertyName);
        }

        /// <summary>
        /// Returns a data. 
        /// </summary>
        /// <param name="propertyName"> Name of the property.</param>
        /// <returns> Value of the property, null if there is no such property.</returns>
        public object GetProperty(string propertyName)
        {
            if (((IDictionary<string, object>)Data).ContainsKey(propertyName))
                return GetDataAsDictionary()[propertyName];
            else
                return null;
        }

        /// <summary>
        /// Returns data as dictionary.
        /// </summary>
        public IDictionary<string, object> GetDataAsDictionary()
        {
            return Data;
        }

        /// <summary>
        /// Returns a typed data. 
        /// </summary>
        /// <param name="propertyName"> Name of the property.</param>
        public TProperty GetProperty<TProperty>(string propertyName)
        {
            return (TProperty)GetProperty(propertyName);
        }

        /// <summary>
        /// Sets a new value to given property.
        /// </summary>
        public void SetProperty<TProperty>(string propertyName, TProperty newValue)
        {
            GetDataAsDictionary()[propertyName] = newValue;
        }
        #endregion

        #region wrappers for inner object
        public dynamic Data
        {
            get { return DynamicObject.Data; }
        }
        #endregion
    }
}
