/*
 * Defines the event signature and payload SettingsBucket uses to report changes: the affected key
 * and whether it was added, changed or removed, or whether all entries were cleared.
 */
using System;

namespace Bible.Common.Data
{
    public delegate void SettingsBucketChangedHandler(object sender, SettingsBucketChangedEvantArgs e);


    public enum SettingsBucketActionType
    {
        add,
        change,
        remove,
        /// <summary>
        /// Sent with an empty key, since no single entry is affected.
        /// </summary>
        clearAll
    }


    public class SettingsBucketChangedEvantArgs:EventArgs
    {
        #region Private fields

        readonly SettingsBucketActionType _actionType;
        readonly string _key;

        #endregion

        #region Public properties

        public SettingsBucketActionType ActionType
        {
            get { return _actionType; }
        }


        public string Key
        {
            get { return _key; }
        }

        #endregion

        public SettingsBucketChangedEvantArgs()
        {
        }


        public SettingsBucketChangedEvantArgs(string key, SettingsBucketActionType actionType)
        {
            _key = key;
            _actionType = actionType;
        }
    }
}
