/*
 * Provides a DatabaseSet base that always allows preview and reports DataCount as both its row
 * count and its page size, so a preview shows every element on one page. It also hides the
 * DataSource property from the property list, and a helper looks up a set by index name in the
 * parent model.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Teldevex.Heureka.DomainLayer.LpOptimizationModelManagement.ModelHandling
{
    [Serializable]
    public abstract class HeurekaSet : DatabaseSet
    {

        public override bool AllowPreview
        {
            get { return true; }
        }
        
        public HeurekaSet(string name, string index) : base(name, index)
        {
        }

        public HeurekaSet(string name, string index, Model model) : base(name, index, model)
        {
        }

        #region Serialization

        protected HeurekaSet(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        #endregion

        public override int GetRowCount()
        {
            return DataCount;
        }

        public override int GetPageSize()
        {
            return DataCount;
        }

        protected override IList<string> GetPropertyNamesToHide()
        {
            return new string[] { "DataSource" };
        }

        #region Private Methods

        /// <summary>
        /// Returns the found set's name, or null when there is no parent model or the found set is
        /// not a DatabaseSet.
        /// </summary>
        private string checkUniqueIndex(string indexName)
        {
            var model = ParentModel;
            if (model != null)
            {
                DatabaseSet foundSet = model.FindSet(indexName) as DatabaseSet;
                if (foundSet != null)
                {
                    return foundSet.Name;
                }
            }
            return null;
        }

        #endregion
        
    }
}
