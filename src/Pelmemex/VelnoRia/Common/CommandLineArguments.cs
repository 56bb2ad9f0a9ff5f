using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;

namespace Pelmemex.VelnoRia.Common
{
    /// <summary>
    /// Summary description for CommandLineArguments.
    /// 
    /// Command-line parser which supports "aliases" and options starting with --
    /// ex. "--foo bar"
    /// </summary>
    public class CommandLineArguments
    {

        StringDictionary options = new StringDictionary();
        StringDictionary alias = new StringDictionary();

        /// <summary>
        /// Splits on a leading "-", "--" or "/", and on "=" or ":". For example, "--foo" gives ["",
        /// "foo"], and "-foo:bar" gives ["", "foo", "bar"].
        /// </summary>
        Regex optionEx = new Regex(@"^-{1,2}|^/|=|:",
                    RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Removes one optional quote at each end, so "'abc'" becomes abc.
        /// </summary>
        Regex valueEx = new Regex(@"^['""]?(.*?)['""]?$",
                    RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Matches arguments that start with a drive letter, such as C:\data, so the colon is not
        /// taken as an option separator.
        /// </summary>
        Regex filePathWithDriveEx = new Regex(@"^['""]?[a-zA-Z]:(.*?)['""]?$",
                    RegexOptions.IgnoreCase | RegexOptions.Compiled);

        // Position arguments support.

        StringDictionary positionArguments = new StringDictionary();
        /// <summary>
        /// Positional arguments are stored under the keys "$0", "$1" and so on, in the order they
        /// appear.
        /// </summary>
        int positionArgumentsCount = 0;

        /// <summary>
        /// Used to retrieve support arguments specified in the command-line.
        /// </summary>
        /// <param name="option">The keyword to lookup on the command-line. Does
        ///	not include delimiters -- such as '-'.</param>
        /// <returns>The arguments specified on the actual command-line
        /// after the keyword.</returns>
        public string this[string option]
        {
            // Returns null when the option is absent under both its own name and its alias. Throws
            // if option is null.
            get
            {
                string value = string.Empty;
                string keyOption = option.ToLower();

                value = options[keyOption];
                // An empty value also falls back to the alias. The alias maps a long name to its
                // short name.
                if (string.IsNullOrEmpty(value) && (alias != null))
                {
                    if (alias.ContainsKey(keyOption))
                    {
                        string key = alias[keyOption];
                        value = options[key];
                    }
                }

                return value;
            }
        }

		public bool HasPositionArguments
		{
			get { return ( positionArgumentsCount > 0 ); }
		}

        public int NumberOfPositionArguments
        {
            get
            {
                return positionArgumentsCount;
            }
        }

		public CommandLineArguments(string[] args)
		{
			Parse(args);
		}

        public void Parse(string[] args)
        {
            // Supports filenames beginning with "-"
            // by only testing for a second argument if first was an option.
            // optionally support file="filename"
            string currentOption = null;
            foreach (string original in args)
            {
                string[] parts;

                if (filePathWithDriveEx.IsMatch(original) || (System.IO.Path.DirectorySeparatorChar == '/' && original.StartsWith("/")))
                {
                    // Special case this, because any string containing a colon
                    // will be assumed to be a keyword. Where '/' separates folders, a leading
                    // '/' starts a path, not an option.
                    parts = new string[]{ original };
                }
                else
                {
                    // With a limit of 3 parts, anything after the second separator stays in the
                    // value. For example, "--out=a:b" gives ["", "out", "a:b"].
                    parts = optionEx.Split(original , 3);
                }

                switch (parts.Length)
                {
                    // Unsplitable value.
                    case 1:
                        // A bare word right after an option becomes that option's value. For
                        // example, "--foo bar" gives foo=bar.
                        if (currentOption != null)
                        {
                            string value = parts[0];
                            SetValue(currentOption, value);
                            currentOption = null;
                        }
                        else
                        {
                            string unsplittableValue = parts[0];
                            int index = positionArgumentsCount;
                            // The count increases only when a new positional argument arrives, so
                            // the keys have no gaps.
                            string key = "$" + index.ToString();
                            positionArgumentsCount++;
                            SetPositionArgumentsValue(key , unsplittableValue);
                        }
                        break;
                    // Splitable value.
                    case 2:
                        // An option followed directly by another option is stored as the flag
                        // value "true".
                        if (currentOption != null)
                        {
                            SetOption(currentOption);
                        }
                        currentOption = parts[1];
                        break;
                    case 3:
                        if (currentOption != null)
                        {
                            SetOption(currentOption);
                        }
                        currentOption = parts[1];
                        // The value was given inline, so the option is complete and does not take
                        // the next argument.
                        string possiblyQuotedValue = parts[2];
                        SetValue(currentOption, possiblyQuotedValue);
                        currentOption = null;
                        break;
                }
            }

            // An option as the last argument becomes the flag value "true".
            if (currentOption != null)
            {
                SetOption(currentOption);
            }
        }

        /// <summary>
        /// Pairs the two arrays by index. shortOptionNames must be at least as long as
        /// longOptionNames, and a duplicate long name throws from Add.
        /// </summary>
        public void SetAlias(string[] longOptionNames,
                             string[] shortOptionNames)
        {
            for (int i = 0; i < longOptionNames.Length; ++i)
            {
                alias.Add(longOptionNames[i].ToLower(),
                          shortOptionNames[i].ToLower());
            }
        }

		public string PositionArguments(string positionKey)
		{
			return positionArguments[positionKey];
		}

        /// <summary>
        /// Can be used to filter out the options that are
        /// supported versus valid to make it easy to let the user
        /// know that they in error specified an invalid command-line
        /// argument -- to simplify troubleshooting.
        /// </summary>
        /// <param name="validOptions">A string[] of valid options.</param>
        public bool ContainsInvalidOptions(string[] validOptions)
        {
            // Returns true at the first option that is neither a valid name nor the short form of
            // a valid long name.
            foreach (System.Collections.DictionaryEntry value in options)
            {
                bool valid = false;
                string invalidOption = (string)(value.Key);

                foreach (string validOption in validOptions)
                {
                    if (validOption.ToLower() == invalidOption)
                    {
                        valid = true;
                        break;
                    }
                }

                bool validAlias = false;
                if (!valid)
                {
                    string alias = GetLongForm(invalidOption);
                    if (!string.IsNullOrEmpty(alias))
                    {
                        foreach (string validOption in validOptions)
                        {
                            if (validOption.ToLower() == alias)
                            {
                                validAlias = true;
                                break;
                            }
                        }
                    }

                }

                if ((!valid) && (!validAlias))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first long name whose short form matches, or an empty string when there is
        /// none.
        /// </summary>
        private string GetLongForm(string shortForm)
        {
            foreach (System.Collections.DictionaryEntry value in alias)
            {
                if (shortForm == (string)(value.Value))
                {
                    return (string)(value.Key);
                }
            }

            return string.Empty;
        }

		private void SetOption(string option)
		{
			string key = option.ToLower();
			// The first occurrence of an option wins. Repeating it later does not overwrite the
			// value.
			if (!options.ContainsKey(key))
			{
				options.Add(key, "true");
			}
		}

		private void SetValue(string option, string value)
		{
			string key = option.ToLower();
			// Keys are lowercased, so option lookups ignore case. The first value given is kept.
			if (!options.ContainsKey(key))
			{
				value = valueEx.Replace(value, "$1");
				options.Add(key, value);
			}
		}

		private void SetPositionArgumentsValue(string positionKey, string value)
		{
            // Only support one occurence.
            if (!positionArguments.ContainsKey(positionKey))
            {
                // Quotes are stripped only on the first store for a key.
                value = valueEx.Replace(value, "$1");
                positionArguments.Add(positionKey, value);
            }
		}

    } // End of CommandLineArguments class
} // End of namespace
