using System;
using System.Collections;
using System.Windows.Forms;
using System.Reflection;

namespace ModuleManagement
{
	/// <summary>
	/// Summary description for ModuleManager.
	/// </summary>
	public class ModuleManager
	{
		//attributes
		private ArrayList modules;

		//constructors
		public ModuleManager()
		{
			modules = new ArrayList();
		}

		//API 

		/**
		For creating ToolSingleton interface modules.  Available for temporary use, until we factor this class 
		into something plains.

		@param type - module's ModuleItem
		@return - the module instance if all went well, 
		          throws an exception if something went wrong.
		*/
		public ModuleInstance CreateToolSingletonModule(ModuleItem moduleItem)
		{
			//create the module = don't add to cache, force it by setting szModuleInstanceID = ""
			ModuleInstance pModule = CreateModule(moduleItem, false, "");

			if (pModule == null)
				throw new System.Exception("Tool(singleton) module not created successfully.");

			if ( pModule.SupportsToolSingletonInterface() == true)
			{
				return pModule;				
			}

			// The object has already been built and initialised when this exception is thrown, and
			// it is not uninitialised.
			throw new System.Exception("Module does not support tool(singleton) interface.");
		}

		/// <summary>
		///		The application module is the main container used in the architecture.  
		///		This is the root Container, which hosts all the mediators, view, and activities.
		///		NOTE: the view Module is inserted at the root application container level, usually early in the life
		///		the entire application framework is constructed.
		/// </summary>
		/// <param name="moduleItem">
		///		The module's ModuleItem
		/// </param>
		/// <returns>
		///		The module instance if all went well, 
		///		throws an exception if something went wrong.
		/// </returns>
		public ModuleInstance CreateApplicationModule(ModuleItem moduleItem)
		{
			//create the module = don't add to cache, force it by setting szModuleInstanceID = ""
			ModuleInstance pModule = CreateModule(moduleItem, false, "");

			if (pModule == null)
				throw new System.Exception("Application module not created successfully.");

			if ( pModule.SupportsApplicationInterface() == true)
			{
				return pModule;				
			}

			throw new System.Exception("Module does not support application interface.");
		}

		/// <summary>
		///		The controller module encapsulates and manages the user interactions as well as controls how events get 
		///		propagated between source and targets within the framework.  
		///		Higher level structures rely on the controller module’s services to request and route events to host component.
		///		In MVC you can find this module implemented in the users view as well as the parent view associated with an 
		///		iteration of a list.  In the MVCH this joint is squared off with the hierarchical module.
		///		On the one side the controller can be queried for information it contains while on the other side it can relay registered
		///		target component whenever a particular event is it receives.
		/// </summary>
		/// <param name="moduleItem">
		///		moduleItem - module's ModuleItem
		/// </param>
		/// <returns>
		///		the module instance if all went well, 
		///		throws an exception if somthing went wrong.
		/// </returns>
		public ModuleInstance CreateControllerModule(ModuleItem moduleItem)
		{
			//create the module = don't add to cache, force it by setting szModuleInstanceID = ""
			ModuleInstance pModule = CreateModule(moduleItem, false, "");

			if (pModule == null)
				throw new System.Exception("Controller module not created successfully.");

			if ( pModule.SupportsControllerModuleInterface() == true)
			{
				return pModule;				
			}

			throw new System.Exception("Module does not support controller interface.");
		}

		/// <summary>
		///		A view module consists of an IViewModule interface, an IControllerModule, an IModuleInitInterface interface.
		///		Each view module manages the visual aspects of the Model. Multiple view events can be built and assigned to the 
		///		Model.  Whenever a change is made to the Model, all views are updated.
		/// </summary>
		/// <param name="moduleItem">
		///		moduleItem - module's ModuleItem
		/// </param>
		/// <returns>
		///		the module instance if all went well, 
		///		throws an exception if something went wrong.
		/// </returns>
		public ModuleInstance CreateViewModule(ModuleItem moduleItem)
		{
			//create the module = don't add to cache, force it by setting szModuleInstanceID = ""
			ModuleInstance pModule = CreateModule(moduleItem, false, "");

			if (pModule == null)
				throw new System.Exception("View module not created successfully.");

			if ( pModule.SupportsViewModuleInterface() == true)
			{
				return pModule;				
			}

			throw new System.Exception("Module does not support view interface.");
		}

		/// <summary>
		///		The command-line module maintains a collection of command module objects.  One it is loaded in 
		///		the hierarchical module, it simply waits and listens for user input through a CommandLineTextBox.  After
		///		a user has entered a command string the presses the return key, the hierarchical module will call the 
		///		command line module with the string.  The command-line module will attempt to parse a valid command from the action
		///		string.
		/// </summary>
		/// <param name="moduleItem">
		///		moduleItem - module's ModuleItem
		/// </param>
		/// <returns>
		///		the module instance if all went well, 
		///		throws an exception if somthing went wrong.
		/// </returns>
		public ModuleInstance CreateCommandLineModule(ModuleItem moduleItem)
		{
			//create the module = don't add to cache, force it by setting szModuleInstanceID = ""
			ModuleInstance pModule = CreateModule(moduleItem, false, "");

			if (pModule == null)
				throw new System.Exception("Command-line module not created successfully.");

			if ( pModule.SupportsCommandLineModuleInterface() == true)
			{
				return pModule;				
			}
		
			throw new System.Exception("Module does not support command-line interface.");
		}

		/// <summary>
		///		Component modules are different diagram of encapsulation, they are not limited to curtain fundamental 
		///		behaviors and are instead specialized for the task it relates to.  A command module that intercepts a	
		///		view’s button click event is an example of a component module.
		/// </summary>
		/// <param name="moduleItem">
		///		moduleItem - module's ModuleItem
		/// </param>
		/// <returns>
		///		the module instance if all went well, 
		///		throws an exception if somthing went wrongs.
		/// </returns>
		public ModuleInstance CreateTaskModule(ModuleItem moduleItem)
		{
			//create the module = don't add to cache, force it by setting szModuleInstanceID = ""
			ModuleInstance pModule = CreateModule(moduleItem, false, "");

			if (pModule == null)
				throw new System.Exception("Task module not created successfully.");

			if ( pModule.SupportsTaskModuleInterface() == true)
			{
				return pModule;				
			}

			throw new System.Exception("Module does not support task interface.");
		}

		/// <summary>
		///		Each module that encapsulates or performs a specific task is created when needed and then reaped (destroyed). 
		///		As in the case of the view module we need to do various setup with the ModuleIniter and then bootstrap it with the framework.  
		///		The task module usually opens a task user interface and does not participate in bootstrapping or shutting down the framework that 
		///		is the dialog will not exist after it is closed.
		/// </summary>
		/// <param name="moduleItem">
		///		moduleItem - module's ModuleItem
		/// </param>
		/// <returns>
		///		the module instance if all went well, 
		///		throws an exception if something went wrong.
		/// </returns>
		public ModuleInstance CreateEngineModule(ModuleItem moduleItem)
		{
			//create the module = don't add to cache, force it by setting szModuleInstanceID = ""
			ModuleInstance pModule = CreateModule(moduleItem, false, "");

			if (pModule == null)
				throw new System.Exception("Engine module not created successfully.");

			if ( pModule.SupportsEngineModuleInterface() == true)
			{
				return pModule;				
			}

			throw new System.Exception("Module does not support engine interface.");
		}

		private string ParseVersionFromFullName ( string szFullName )
		{
			string szKey = "Version=";
			int nIndex = szFullName.IndexOf(szKey,0);
			nIndex += szKey.Length;
			int nEnd = szFullName.IndexOf(",",nIndex);
			return szFullName.Substring(nIndex,(nEnd - nIndex));
		}

		/// <summary>
		///	create a instance of a module.  some modules require that they be a unique instance, 
		///	while other modules inherit that trait.  to aid in making sure each module is created as needed,
		///	the szModuleInstanceID is used.
		///	if the szModuleInstanceID is empty, a new unique id is generated for the instance.
		/// exceptions will be thrown 
		/// </summary>
		/// <param name="moduleItem">
		///	the module
		/// </param>
		/// <param name="bCache">
		///	true if the module should be added to the frameworks list of created modules
		/// </param>
		/// <param name="szModuleInstanceID">
		///	leave empty if the module is a system wide module
		/// </param>
		/// <returns>
		///	the module instance or exceptions will be thrown.
		/// </returns>
		public ModuleInstance CreateModule(ModuleItem moduleItem, bool bCache, string szModuleInstanceID)
		{	
			try
			{
				//load the DLL
				Assembly pModuleAssembly = Assembly.LoadFrom( moduleItem.DllName );
				//create the object
                object objModule = pModuleAssembly.CreateInstance(moduleItem.ClassType, true,
                    BindingFlags.Default, null, null, System.Threading.Thread.CurrentThread.CurrentCulture, null);

				if ( objModule != null )
				{
					//array.add cannot take string.Empty
					if ( szModuleInstanceID.Length == 0)
					{
						szModuleInstanceID = NewUniqueID();
					}
					ModuleInstance newModule = new ModuleInstance( szModuleInstanceID, moduleItem, objModule );

					//if bCache is false, don't cache the item that is created.
					if ( bCache == true)
					{
						modules.Add( newModule );
					}
					return ( newModule );
				}
			}
			catch (Exception ce)
			{
				string szMessage =  ce.Message;
				throw new System.Exception( szMessage );
			}

			return null;
		}

		/// <summary>
		/// Removes the cached instance with a matching ID, compared ignoring case; it is not
		/// uninitialised.
		/// </summary>
		public bool DeleteModule(string szModuleInstanceID)
		{
			bool bDeleted = false;

			//look for the module with the given instance id.
			IEnumerator index = modules.GetEnumerator();
			while ( index.MoveNext() == true)
			{
				ModuleInstance item = (ModuleInstance) index.Current;
				if ( string.Compare(item.ModuleInstanceID, szModuleInstanceID, true, System.Threading.Thread.CurrentThread.CurrentCulture) == 0 )
				{
					bDeleted = true;
					modules.Remove(item);
					break;
				}
			}

			return bDeleted;
		}

		public void DeleteAllModules()
		{
			IEnumerator index = modules.GetEnumerator();
			while ( index.MoveNext() == true)
			{
			}
		}

		public ArrayList Modules
		{
			get {return modules;}
		}

		public ModuleInstance FindModuleByID(string szInstanceID)
		{
			// Returns the first cached match ignoring case; instances created with bCache false
			// are never found here.
			foreach (ModuleInstance item in modules)
			{
				if ( string.Compare(item.ModuleInstanceID, szInstanceID, true) == 0 )
				{
					return (ModuleInstance)item; 
				}
			}
			return null; 
		}

		public string NewUniqueID()
		{
			return System.Guid.NewGuid().ToString();
		}
	}
}
