/*
 * Wraps one created module object together with its instance ID and the ModuleItem it came from.
 * If the object implements IFrameworkInit, InitModule runs during construction and UninitModule
 * runs in DeleteModule. The Supports methods test the object's type, and each interface accessor
 * returns the object cast to that interface, or null when the test fails. After DeleteModule
 * clears the object, every Supports method returns false and every accessor returns null.
 */
using System;
using System.Windows.Forms;
using ModuleManagement.Interfaces;
namespace ModuleManagement
{
	/// <summary>
	/// Summary description for ModuleInstance.
	/// </summary>
	/// 

	public class ModuleInstance
	{
		//attributes
		string m_szInstanceID;
		ModuleItem m_ModuleItem;
		Object m_ModuleObject;

        /// <summary>
        /// Here the object is still null, so InitInterface returns null and InitModule never runs;
        /// ID is empty and ModuleItem is null.
        /// </summary>
        public ModuleInstance()
		{
			m_szInstanceID = string.Empty;
			if ( InitInterface != null)
			{
				InitInterface.InitModule();
			}
		}

		/// <summary>
		/// The control goes into the same object field as the generic overload, so ViewUserControl
		/// and the interface accessors treat it alike.
		/// </summary>
		public ModuleInstance(string szID, ModuleItem moduleItem, System.Windows.Forms.UserControl ctrl)
		{
			m_szInstanceID = szID;
			m_ModuleItem    = moduleItem;
			m_ModuleObject  = ctrl;

			// The fields must be set first, because InitInterface reads m_ModuleObject to find
			// IFrameworkInit.
			if ( InitInterface != null)
			{
				InitInterface.InitModule();
			}
		}
		
		public ModuleInstance(string szID, ModuleItem moduleItem, System.Object module)
		{
			m_szInstanceID = szID;
			m_ModuleItem    = moduleItem;
			m_ModuleObject  = module;

			if ( InitInterface != null)
			{
				InitInterface.InitModule();
			}
		}


		/// <summary>
		/// True from construction with a non-null object until DeleteModule sets it to null.
		/// </summary>
		private bool IsValidModule()
		{
			if(m_ModuleObject != null)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// This sets the underlying module objects to NULL,
		/// we are instructing the GC to consider the class instance for
		/// removal
		/// </summary>
		public void DeleteModule()
		{
			// Returning early means a second call does not uninitialise the module again.
			if(m_ModuleObject == null)
			{
				return;
			}

			// UninitModule has to run before the fields are cleared, since InitInterface returns
			// null once m_ModuleObject is null.
			if ( InitInterface != null )
			{
				InitInterface.UninitModule();
			}
			m_ModuleObject = null;
			m_ModuleItem = null;
		}

		//.......................
		// Public Accessors
		//.......................
		public bool SupportsApplicationInterface()
		{
			if(IsValidModule() == false)
			{
				return false;
			}

			// These are plain type tests, so one object can pass several of them, for example a
			// control implementing both IViewModule and IControllerModule.
			if(m_ModuleObject is ModuleManagement.Interfaces.IApplicationModule)
			{
				return true;
			}
			return false;
		}

		public bool SupportsViewModuleInterface()
		{
			if(IsValidModule() == false)
			{
				return false;
			}

			if(m_ModuleObject is IViewModule)
			{
				return true;
			}
			return false;
		}

		public bool SupportsControllerModuleInterface()
		{
			if(IsValidModule() == false)
			{
				return false;
			}

			if(m_ModuleObject is IControllerModule)
			{
				return true;
			}
			return false;
		}

		public bool SupportsTaskModuleInterface()
		{
			if(IsValidModule() == false)
			{
				return false;
			}

			if(m_ModuleObject is ITaskModule)
			{
				return true;
			}
			return false;
		}

		public bool SupportsConfigurationInterface()
		{
			if(IsValidModule() == false)
			{
				return false;
			}

			if(m_ModuleObject is IConfigurationModule)
			{
				return true;
			}
			return false;
		}

		public bool SupportsToolSingletonInterface()
		{
			if(IsValidModule() == false)
			{
				return false;
			}

			if(m_ModuleObject is IToolSingleton)
			{
				return true;
			}
			return false;
		}

		public bool SupportsEngineModuleInterface()
		{
			if(IsValidModule() == false)
			{
				return false;
			}

			if(m_ModuleObject is IEngineModule)
			{
				return true;
			}
			return false;
		}

		public bool SupportsCommandLineModuleInterface()
		{
			if(IsValidModule() == false)
			{
				return false;
			}

			if(m_ModuleObject is ICommandLineModule)
			{
				return true;
			}
			return false;
		}

		#region Accessors

		public string ModuleInstanceID
		{
			get {return m_szInstanceID;}
		}
		
		/// <summary>
		/// Uses an as-cast, so an object that does not implement IFrameworkInit yields null rather
		/// than throwing.
		/// </summary>
		public IFrameworkInit InitInterface
		{
			get 
			{
				if(m_ModuleObject == null)
				{
					return null;
				}
				return m_ModuleObject as IFrameworkInit;
			}
		}

		public IApplicationModule ApplicationInterface
		{
			get
			{
				if ( SupportsApplicationInterface() )
				{
					return (IApplicationModule)m_ModuleObject;
				}
				return null;
			}
		}

		public ITaskModule TaskInterface
		{
			get
			{
				if(SupportsTaskModuleInterface())
				{
					return (ITaskModule)m_ModuleObject;
				}
				return null;
			}
		}

		public IViewModule ViewModuleInterface
		{
			get
			{
				if(SupportsViewModuleInterface())
				{
					return (IViewModule)m_ModuleObject;
				}
				return null;	
			}
		}

		public IConfigurationModule ConfigurationModuleInterface
		{
			get
			{
				if(SupportsConfigurationInterface())
				{
					return (IConfigurationModule)m_ModuleObject;
				}
				return null;	
			}
		}

		public IControllerModule ControllerModuleInterface
		{
			get
			{
				if(SupportsControllerModuleInterface())
				{
					return (IControllerModule)m_ModuleObject;
				}
				return null;
			}
		}

		public ICommandLineModule CommandLineModuleInterface
		{
			get
			{
				if ( SupportsCommandLineModuleInterface() )
				{
					return (ICommandLineModule)m_ModuleObject;
				}
				return null; 
			}
		}

		/// <summary>
		/// Null after DeleteModule and for instances made with the parameterless constructor.
		/// </summary>
		public ModuleItem ModuleItem
		{
			get {return m_ModuleItem;}
		}

		public object ModuleObject
		{
			get {return m_ModuleObject;}
		}

		/// <summary>
		/// Skips IsValidModule, but a null object fails the is test anyway, so this still returns
		/// null after DeleteModule.
		/// </summary>
		public System.Windows.Forms.UserControl ViewUserControl
		{
			get 
			{
				if ( m_ModuleObject is  System.Windows.Forms.UserControl )
				{
					return (System.Windows.Forms.UserControl)m_ModuleObject;
				}
				return null;
			}
		}

		public IEngineModule EngineModuleInterface
		{
			get
			{
				if(SupportsEngineModuleInterface())
				{
					return (IEngineModule)m_ModuleObject;
				}
				return null;
			}
		}

		public IToolSingleton ToolSingletonModuleInterface 
		{
			get 
			{
			    	
				if(SupportsToolSingletonInterface()) 
				{
					return (IToolSingleton)m_ModuleObject;
				}

				return null;
			}
		}
		#endregion
	}
}
