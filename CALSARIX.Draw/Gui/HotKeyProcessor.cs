using System.Resources;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Runtime.Remoting;
using System.Windows.Forms;
using CALSARIX.Draw.Rendering;
using CALSARIX.Draw.Gui;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Nodes;
using CALSARIX.Draw.Modules.Editor.Actions;

namespace CALSARIX.Draw.Gui
{
	/// <summary>
	/// This class provides the hotkey and event handler hooks to the script engine
	/// </summary>
	public class HotKeyProcessor
	{
		/// <summary>
		/// The three maps always share the same keys; RegisterKey and UnregisterKey update all of
		/// them together.
		/// </summary>
		Dictionary<Keys, Callback> hotkeysCallbacks = new   Dictionary<Keys, Callback>();
        Dictionary<Keys, Callback> hotkeysPopups    = new   Dictionary<Keys, Callback>();
        Dictionary<Keys, GenericEditorAction> hotkeysActions = new Dictionary<Keys, GenericEditorAction>();

		public HotKeyProcessor()
		{

		}
		///<summary>
		///Check hotkey list
		///</summary>
		/// <param name="k">key</param>
		///<returns> key found</returns>
		public bool KeyIsRegistered(Keys k)
		{
            
			// Only the callback map is checked; the other two maps are indexed on the assumption
			// that they hold the same keys.
			return hotkeysCallbacks.ContainsKey(k);
		}

		///<summary>
		///Hook keystroke to a callback
		///</summary>
		/// <param name="k">key</param>
		/// <param name="action"> editor action</param>
		/// <param name="callback">callback function</param>
        /// <param name="popup">popup callback function</param>
		public void RegisterKey(Keys k, GenericEditorAction action, Callback callback, Callback popup)
		{
			// Dictionary.Add throws ArgumentException if the key is already registered, so a key
			// must be unregistered before it is registered again.
			hotkeysActions.Add(k, action);
			hotkeysCallbacks.Add(k, callback);
            hotkeysPopups.Add(k, popup);
		}

		///<summary>
		///remove keystroke 
		///</summary>
		/// <param name="k">key</param>
		public void UnregisterKey(Keys k)
		{
			// Remove does nothing for a missing key, so unregistering an unknown key is harmless.
			hotkeysActions.Remove(k);
			hotkeysCallbacks.Remove(k);
            hotkeysPopups.Remove(k);
		}

		/// <summary>
		/// Check the keyboard message to see if it is a valid hotkey.
		/// </summary>
		/// <param name="keyData">keyboard message</param>
		/// <returns>Status of the hotkey</returns>
		internal bool Process(Keys keyData)
		{
			if(KeyIsRegistered(keyData))
			{
				Callback cback = hotkeysCallbacks[keyData];
                GenericEditorAction action = hotkeysActions[keyData];
                // The registered action is passed to the callback as its first argument, and the
                // second argument is always null.
                cback.Invoke(action, null);
				return true;
			}
			return false;
		}

        /// <summary>
        /// Check the keyboard message to see if it is a valid hotkey.
        /// </summary>
        /// <param name="keyData">keyboard message</param>
        /// <returns>Status of the hotkey</returns>
        internal bool Popup(Keys keyData)
        {
            if (KeyIsRegistered(keyData))
            {
                Callback cback = hotkeysPopups[keyData];
                GenericEditorAction action = hotkeysActions[keyData];
                // The popup callback may be registered as null; in that case the key counts as not
                // handled here.
                if(cback != null)
                {
                    cback.Invoke(action, null);
                    return true;
                }
            }
            return false;
        }
	}

}
