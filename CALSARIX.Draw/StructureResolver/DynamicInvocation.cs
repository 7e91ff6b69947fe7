/*
 * Loads a service assembly from the install's lib/StructureResolverServices folder and, through
 * reflection, calls a method chosen by name on every class in it that implements an interface
 * named IChemTextService. One overload passes lookup and polling calls and returns a string array.
 * The other makes argument-free calls and returns a bool. Each matching class gets its own new
 * instance, and the result from the last matching class is the one returned. An exception inside
 * the loop is shown in a message box, and whatever result was already held is returned.
 */
using System.Windows.Forms;
using System;
using System.IO;
using CALSARIX.Draw.Utils;
using System.Reflection;

namespace CALSARIX.Draw.StructureResolver
{
	class DynamicInvocation
	{
		public string[] invokeProcess(string processName, string assemblyName,
            string strNameSpace, string strTextString, string strType, string strKey)
		{
                string resolved = DrawUtil.GetInstallDirectoryFileOrFolder(Path.Combine("lib", "StructureResolverServices", assemblyName));

                // A missing file gives a one-element marker array rather than null, so callers can
                // tell it apart from a lookup that found nothing.
                if(!File.Exists(resolved))
                {
                    return new string[] { "Missing Dll" };
                }

			// Create an Assembly which points to our DLL
			Assembly assem = System.Reflection.Assembly.LoadFrom(resolved);
			// Stays null if no class matches or an exception occurs before any call returns, and
			// null is then returned.
			object retVal = null;                                   // For method return value, if any
			// for each "type" in the DLL, do stuff
			try 
			{
				foreach(Type myType in assem.GetTypes()) 
				{
					if (myType.IsClass == true && myType.GetInterface("IChemTextService", true) != null)
					{
						object myInstance = Activator.CreateInstance(myType);
						// Any other process name leaves retVal unchanged.
						switch (processName)
						{
							case "NameLookup":
								retVal = myType.InvokeMember("NameLookup",
									BindingFlags.InvokeMethod, null, myInstance, new object[] { strTextString, strType, strKey });

                                // Element 2 holds the kind the service reports, compared with the
                                // requested kind and known aliases; on a match, continue moves to
                                // the next type in the foreach and keeps element 0.
                                if((string.Equals(strType, ((string[])retVal)[2], StringComparison.InvariantCultureIgnoreCase))
									|| (strType.Equals("inchistring") && "InChI".Equals(((string[])retVal)[2]))
									|| (strType.Equals("inchistring") && "ncicadd_stdinchi".Equals(((string[])retVal)[2]))
									|| (strType.Equals("inchikey") && "ncicadd_stdinchikey".Equals(((string[])retVal)[2]))
									|| (strType.Equals("chemicalname") && string.Equals("Name", ((string[])retVal)[2], StringComparison.InvariantCultureIgnoreCase))
									|| (strType.Equals("mdlnumber") && string.Equals("CALSARIX Number", ((string[])retVal)[2], StringComparison.InvariantCultureIgnoreCase))
									|| (strType.Equals("chemicalname") && string.Equals("NCI/CADD", ((string[])retVal)[1], StringComparison.InvariantCultureIgnoreCase) && string.Equals("name_by_cir", ((string[])retVal)[2], StringComparison.InvariantCultureIgnoreCase)))
								{
									continue;
								}
								if (strType.Equals("nemakey"))
								{
									// Keeps element 0 when the "DG: " prefix and an empty element
									// 2 agree: "DG: " with "" gives true == true, and "X" with
									// "abc" gives false == false.
									if ("DG: ".Equals(((string[])retVal)[1]) == (((string[])retVal)[2] == null || ((string[])retVal)[2].Length == 0))
									{ 
										continue;
									}
								}

                                ((string[])retVal)[0] = string.Empty;

								// Reaching here means element 0 was blanked because the reported
								// kind did not match.
								break;
							case "PollService":
								retVal = myType.InvokeMember("PollService",
									BindingFlags.InvokeMethod, null, myInstance, new object[] { strKey });
								break;
						} // switch
					} // if 
				} // foreach 
			} 
			catch (Exception ex) 
			{
				MessageBox.Show(ex.Message);
			} 
			if (retVal != null)
			{
				return (String[])retVal;
			}
			return null;
		}

		/// <summary>
		/// There is no file-existence check here, and LoadFrom sits outside the try, so a load
		/// failure reaches the caller.
		/// </summary>
		public bool invokeProcess(string processName, String assemblyName, String strNameSpace)
		{
			// Create an Assembly which points to our DLL
			Assembly assem = System.Reflection.Assembly.LoadFrom(DrawUtil.GetInstallDirectoryFileOrFolder(Path.Combine("lib", "StructureResolverServices", assemblyName)));
			object retVal = null;                                       // For method return value, if any
			// for each "type" in the DLL, do stuff
			try 
			{
				foreach(Type myType in assem.GetTypes()) 
				{
					if (myType.IsClass == true && myType.GetInterface("IChemTextService", true) != null )
					{			
						object myInstance = new Object();
						myInstance = Activator.CreateInstance(myType); 
		
						switch (processName)
						{
							case "CreateDictionaryEntry":
								retVal = myType.InvokeMember("CreateDictionaryEntry",
									BindingFlags.InvokeMethod, null, myInstance, null);
								break;
							case "AllowAvailabilityLookup":
								retVal = myType.InvokeMember("AllowAvailabilityLookup",
									BindingFlags.InvokeMethod, null, myInstance, null);
								break;
						} // switch
					} // if	
				} // foreach	
			} 
			catch (Exception ex) 
			{
				MessageBox.Show(ex.Message);
			} 
			// A null result, or no matching class, gives false.
			if (retVal != null && (bool)retVal)
			{
				return true;
			}
			return false;
		}
	}
}
