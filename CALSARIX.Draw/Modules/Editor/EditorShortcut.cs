/*
 * Provides two small editor helpers. EditorShortcut resolves a configured class name and method
 * name by reflection each time its key is used. It then calls that parameterless method on the
 * editor's tool or action of that class, or calls it statically. MRUManager keeps up to ten recent
 * file names: it loads them once from a pipe-separated user setting and writes them back after
 * every change.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CALSARIX.Draw.Modules.Editor.Actions;
using CALSARIX.Draw.Modules.Editor.Tools;
using CALSARIX.Draw.Utils;

namespace CALSARIX.Draw.Modules.Editor
{
    /// <summary>
    /// A one-key shortcut from the configuration (&lt;shortcut char method class/&gt;): the key
    /// calls the named method (without arguments) of the editor's tool or action of that class.
    /// </summary>
    public class EditorShortcut
    {
        private readonly GenericEditorModule editor;
        private readonly string method, className;
        public char CharCode { get; private set; }

        public EditorShortcut(GenericEditorModule editor, char charCode, string method, string className)
        {
            this.editor = editor;
            CharCode = charCode;
            this.method = method;
            this.className = className;
        }

        public void RunShortcut()
        {
            // The type is looked up on every run, so Type.GetType must find it in this assembly or
            // by an assembly-qualified name. An unknown class or an empty method makes the key do
            // nothing.
            Type t = string.IsNullOrEmpty(className) ? null : Type.GetType(className);
            if (t == null || string.IsNullOrEmpty(method)) return;
            // Tools come from GetTool and actions from GetAction. Any other class has no instance,
            // so only a static method can run for it.
            object target = typeof(GenericEditorTool).IsAssignableFrom(t) ? (object)editor.GetTool(t, true)
                          : typeof(GenericEditorAction).IsAssignableFrom(t) ? editor.GetAction(t, true) : null;
            // Only a public method without parameters matches; overloads taking arguments are
            // never chosen.
            MethodInfo m = t.GetMethod(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static, null, Type.EmptyTypes, null);
            // An exception thrown by the invoked method reaches the caller wrapped in
            // TargetInvocationException.
            if (m != null && (target != null || m.IsStatic)) m.Invoke(m.IsStatic ? null : target, null);
        }
    }

    /// <summary>The most recently used structure files (newest first), kept in the user settings.</summary>
    public class MRUManager
    {
        private const string Key = "Persistency.MRUFiles";
        private const int Max = 10;
        private readonly List<string> entries = new List<string>();

        public MRUManager()
        {
            // While loading, empty pieces from doubled separators and anything past the tenth
            // entry are dropped.
            string s = DrawUtil.GetUserKey(Key);
            if (!string.IsNullOrEmpty(s))
                foreach (string f in s.Split('|'))
                    if (f.Length > 0 && entries.Count < Max) entries.Add(f);
        }

        public IList<string> Entries { get { return entries.AsReadOnly(); } }

        public void AddEntry(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) return;
            // Case-insensitive removal moves an existing name to the front instead of duplicating
            // it, e.g. adding "b" to [a, B, c] gives [b, a, c].
            entries.RemoveAll(f => string.Equals(f, fileName, StringComparison.OrdinalIgnoreCase));
            entries.Insert(0, fileName);
            if (entries.Count > Max) entries.RemoveRange(Max, entries.Count - Max);
            Save();
        }

        public void RenameEntry(string oldName, string newName)
        {
            int i = entries.FindIndex(f => string.Equals(f, oldName, StringComparison.OrdinalIgnoreCase));
            // An old name that is not listed is treated as a new entry and goes to the front.
            if (i < 0) { AddEntry(newName); return; }
            entries[i] = newName;
            Save();
        }

        /// <summary>
        /// Written on every change, so the stored setting always matches the in-memory list.
        /// </summary>
        private void Save() { DrawUtil.SetUserKey(Key, string.Join("|", entries.ToArray())); }
    }
}
