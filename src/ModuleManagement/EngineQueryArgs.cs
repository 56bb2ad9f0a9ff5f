/*
 * A query object that keeps its command and other parameters in a Hashtable keyed by string,
 * alongside a result code, an expected return type and a returned object. Values go in through
 * SetValue or the key properties and come back through the typed getters. Result and ReturnObject
 * are filled in by whoever handles the query, and Validate then checks them together against the
 * expected type. EngineException is an exception that carries only a message.
 */
using System;
using System.Collections.Generic;

namespace ModuleManagement
{
    public class EngineQuery
    {
        #region Engine Query variables

        /// <summary>
        /// Passes a null return type, so Validate skips the type check for queries built this way.
        /// </summary>
        public EngineQuery(string cmd)
            : this(cmd, null)
        {
        }

        public enum VarKeys
        {
            Command,
            Probe,
            Attribute,
            DataKey
        }

        /// <summary>
        /// Holds every query value, Command included; enum keys are stored under their names, so
        /// VarKeys.Probe and the string "Probe" reach the same entry.
        /// </summary>
        System.Collections.Hashtable variables = new System.Collections.Hashtable();
        string errorString = string.Empty;

        /// <summary>
        /// Stores the command under the "Command" key, which is where the Command property reads it
        /// back from.
        /// </summary>
        public EngineQuery(string cmd, Type retType)
        {
            this.retObjType = retType;
            this.SetValue(VarKeys.Command, cmd);
        }


        EngineResult result;
        Type retObjType;
        object retObj;

        public EngineResult Result
        {
            get { return this.result; }
            set { this.result = value; }
        }

        /// <summary>
        /// Succeeds only when Result is Success, a return object is set and, if a return type was
        /// given, the object's runtime type equals it exactly. A subclass does not match, so an
        /// expected type of typeof(object) with a string return object fails.
        /// </summary>
        public EngineResult Validate()
        {
            if (this.result != EngineResult.Success)
                return EngineResult.Fail;
            if (this.retObj == null)
                return EngineResult.Fail;
            if (this.retObjType != null)
                if (this.retObjType != this.retObj.GetType())
                    return EngineResult.Fail;
            return EngineResult.Success;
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


        #endregion
        #region variables
        public string GetValue(VarKeys key)
        {
            return GetValue(key.ToString());
        }
        /// <summary>
        /// May return null if key was not found
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public object GetObjectValue(string key)
        {
            if (!variables.ContainsKey(key))
                return null;
            object o = variables[key];
            return o;
        }

        /// <summary>
        /// Returns null for a missing key or a stored null, and otherwise the stored object's
        /// ToString, so a stored List&lt;string&gt; comes back as its type name rather than its
        /// contents.
        /// </summary>
        public string GetValue(string key)
        {
            if (!variables.ContainsKey(key))
                return null;
            object o = variables[key];
            if (o == null)
                return null;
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
            // Returns the stored list itself rather than a copy, so a caller's edits change the
            // query's value; any other stored type gives null.
            if (obj is List<string>)
                return obj as List<string>;
            else
                return null;
        }

        /// <summary>
        /// Falls back to defaultValue when the key is missing, the value is empty, or
        /// Convert.ToBoolean rejects the text. For example, "True" and "false" parse regardless of
        /// case, while "1" or "yes" return the default.
        /// </summary>
        public bool GetBooleanValue(string key, bool defaultValue)
        {
            string sv = GetValue(key);
            if (string.IsNullOrEmpty(sv))
                return defaultValue;
            try
            {
                return Convert.ToBoolean(sv);
            }
            catch { }
            return defaultValue;
        }

        /// <summary>
        /// Overwrites any existing entry; storing null keeps the key present, but every getter then
        /// returns null, just as for a missing key.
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
        #endregion
    }

    public class EngineException : System.Exception
    {
        public EngineException(string msg) : base(msg) { }
    }
}
