using System;

using BelneVel.KRCModel;

namespace BelneVel.PlugIn
{
    //Helper class to simplify the access to language strings.
    public sealed class LanguageResources
    {
        /// <summary>
        /// Shared by all instances; until it is set, every lookup returns the key itself.
        /// </summary>
        internal static KRCModel.IKRCModel krcModel = null;

        private String moduleName;

        public LanguageResources(IPlugIn plugin) :
            this(plugin.ModuleName) {}

        public LanguageResources(String moduleName)
        {
            // The module name selects the text table, so an empty name is rejected.
            if (moduleName == null || moduleName.Length == 0)
                throw new ArgumentException("Module name can't be null or empty!", "moduleName");
            
            this.moduleName = moduleName;
        }

        //Get Language-String in current trust language
        public string GetString(string key)
        {
            if (krcModel == null)
                return key;
            else
                return krcModel.Language.GetLanguageString(this.moduleName, key);
        }

        //Like GetString(string key), additionally replace all message parameters from the parameters array
        public string GetString(string key, params string[] parameter)
        {
            if (krcModel == null)
                return key;
            else
                return krcModel.Language.GetLanguageString(this.moduleName, key, parameter);
        }

        //Like GetString(string key, params string[] parameter), splits the key for DB- and FGro-Parameters
        public string GetString(string key, string[] parameter, bool [] arePrameterDB)
        {
            // The true argument asks the model to treat the key as split for DB and function group
            // parameters; arePrameterDB is matched to parameter by index.
            if (krcModel == null)
                return key;
            else
                return krcModel.Language.GetLanguageString(true, this.moduleName, key, parameter, arePrameterDB);
        }
    }
}
