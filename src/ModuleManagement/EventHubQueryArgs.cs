using System;
using System.Collections.Generic;
using System.Collections;

namespace ModuleManagement
{   
    /// <summary>
    /// DO NOT USE, UNLESS YOU KNOW WHAT YOU ARE DOING
    /// </summary>
    public class EventHubQueryArgs : EventArgs
    {       

        public EventHubQueryArgs(string cmd)
            : this(cmd, null)
        {
        }       

        Hashtable variables = new Hashtable();
        string errorString = string.Empty;

        /// <summary>
        /// The command is stored under the Command key, so Command and GetValue(VarKeys.Command)
        /// read the same entry.
        /// </summary>
        public EventHubQueryArgs(string cmd, Type retType)
        {            
            retObjType = retType;
            SetValue(VarKeys.Command, cmd);
        }                        

        EventHubResult result;
        Type retObjType;
        object retObj; 

        public enum VarKeys
        {
            Command,
            Probe,
            Attribute,
            DataKey
        }
                     
        public EventHubResult Result
        {
            get { return this.result; }
            set { this.result = value; }
        }

        /// <summary>
        /// Success needs three things: Result set to Success, a non-null return object, and, when a
        /// return type was given, that exact runtime type. A subclass of the expected type fails,
        /// because types are compared with != rather than IsAssignableFrom.
        /// </summary>
        public EventHubResult Validate()
        {
            if (this.result != EventHubResult.Success)
                return EventHubResult.Fail;
            if (this.retObj == null)
                return EventHubResult.Fail;
            // With no expected type, any non-null return object passes.
            if (this.retObjType != null)
                if (this.retObjType != this.retObj.GetType())
                    return EventHubResult.Fail;
            return EventHubResult.Success;
        }

        public Type ReturnObjectType
        {
            get { return this.retObjType; }
            set { this.retObjType = value; }
        }

        public object ReturnObject
        {
            get { return this.retObj; }
            set { this.retObj = value; }
        }

        public string ErrorString
        {
            get { return this.errorString; }
            set { this.errorString = value; }
        }    

        public string GetValue(VarKeys key)
        {
            return GetValue(key.ToString());
        }

        /// <summary>
        /// Returns null both for a missing key and for a key stored with a null value; callers
        /// cannot tell these apart.
        /// </summary>
        public string GetValue(string key)
        {
            if (!variables.ContainsKey(key))
                return null;
            object o = variables[key];
            if (o == null)
                return null;
            // Non-string values come back through ToString, so a stored number or bool reads as
            // its text form.
            return o.ToString();
        }
        
        /// <summary>
        /// Used to get a List of string objects from a generic object.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public List<string> GetStringListValue(string key)
        {
            if (!variables.ContainsKey(key))
                return null;
            object obj = variables[key];
            if (obj == null)
                return null;
            // A value of any other list or collection type yields null, not a conversion.
            if (obj is List<string>)
                return obj as List<string>;
            else
                return null;
        }

        /// <summary>
        /// Return the Object of interest (May be Null)
        /// </summary>
        /// <param name="key"> keyword to look for in hashtable</param>
        /// <returns> null if key not in hashtable</returns>
        public object GetObjectValue(string key)
        {
            if (!variables.ContainsKey(key))
                return null;            
            object obj = variables[key];               
            return obj;
        }
        /// <summary>
        /// If key is not in the hashtable, return defaultValue.
        /// Else returns state of the key
        /// </summary>
        /// <param name="key"> Hashtable value to look for</param>
        /// <returns> state of the key if found, defaultValue if key not in hash table</returns>
        public bool GetBooleanValue(string key, bool defaultValue)
        {
            string sv = GetValue(key);
            if (string.IsNullOrEmpty(sv))
                return defaultValue;
            // Convert.ToBoolean accepts only "True"/"False" in any case, with surrounding spaces
            // allowed; any other text, such as "1" or "yes", falls back to defaultValue.
            try
            {
                return Convert.ToBoolean(sv);
            }
            catch { }
            return defaultValue;
        }

        /// <summary>
        /// Overwrites any earlier value under the same key; string keys share one table with the
        /// VarKeys names, so SetValue("Probe", x) sets ProbeKey.
        /// </summary>
        public void SetValue(string key, object value)
        {
            variables[key] = value;
        }

        public void SetValue(VarKeys key, object value)
        {
            variables[key.ToString()] = value;
        }

        public string Command
        {
            get
            {
                return GetValue(VarKeys.Command);
            }
            set
            {
                SetValue(VarKeys.Command, value);
            }
        }

        public string ProbeKey
        {
            get { return GetValue(VarKeys.Probe); }
            set { SetValue(VarKeys.Probe, value); }
        }

        public string DataKey
        {
            get { return GetValue(VarKeys.DataKey); }
            set { SetValue(VarKeys.DataKey, value); }
        }

        public string AttributeKey
        {
            get { return GetValue(VarKeys.Attribute); }
            set { SetValue(VarKeys.Attribute, value); }
        }

    }
}
