/*
 * Defines a settings category that supplies a display name, a lazily built and cached editing
 * control, validation, saving and a configuration object; ToString returns the name.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Teldevex.Heureka.BaseLayer.AppSettings
{
    public abstract class AppSettingsCategory
    {
        protected Control CurrentControl { get; set; }

        [Localizable(true)]
        public abstract string GetCategoryName();
        protected abstract Control getControl();      

        public Control GetControl()
        {
            // getControl runs only while no control is cached; after ClearCachedControl the next
            // call builds a new one.
            return CurrentControl ?? (CurrentControl = getControl());
        }

        public void ClearCachedControl()
        {
            CurrentControl = null;
        }     
   
        public abstract bool IsValid();        

        public abstract void Save();

        public abstract Object Configuration { get; }

        public override string ToString()
        {
            return GetCategoryName();
        }
    }
}
