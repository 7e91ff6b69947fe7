/*
 * Wraps one native sequence-atom object from ppchemapi.dll behind the SCSRSeqAtom interface,
 * identified by an integer handle that each call passes back to the native side. The constructor
 * gets the handle, and Dispose releases it, either when called directly or from the finalizer.
 * Numeric getters return the native result as is. String getters receive a pointer and a length
 * and convert them through NativeUtils.GetStringFromIntPtr, while setters pass managed strings
 * marshalled as LPStr together with their Length. No call here checks a status or error code.
 */
using System;
using CytaTor;

namespace CytaTor
{
	internal class PPSCSRSeqAtom : SCSRSeqAtom
	{
		/// <summary>
		/// Native handle from PPSCSRSeqAtom_create. Dispose sets it to -1, so any later Dispose
		/// call skips the destroy step.
		/// </summary>
		private int m_handle;

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSCSRSeqAtom_create();

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSCSRSeqAtom_destroy(int handle);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSCSRSeqAtom_getSeqID(int handle);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSCSRSeqAtom_getNumAttachments(int handle);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern int PPSCSRSeqAtom_getAttachmentAtom(int handle, int index);

        [System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
        private static extern void PPSCSRSeqAtom_getAtomLabel_JNA(int handle, out System.IntPtr atomLabelStr, out int atomLabelStrLen);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPSCSRSeqAtom_getTemplateClass_JNA(int handle, out System.IntPtr valueStr, out int valueStrLen);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPSCSRSeqAtom_getAttachmentLabel_JNA(int handle, int index, out System.IntPtr labelStr, out int labelStrLen);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPSCSRSeqAtom_setAtomLabel(int handle, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string labelStr, int labelStrLen);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPSCSRSeqAtom_setSeqID(int handle, int id);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPSCSRSeqAtom_setTemplateClass(int handle, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string templateClassStr, int templateClassStrLen);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPSCSRSeqAtom_addAttachment(int handle, int atomIndex, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string attLabelStr, int attLabelStrLen);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPSCSRSeqAtom_setAttachmentAtom(int handle, int attIndex, int atomIndex);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPSCSRSeqAtom_setAttachmentLabel(int handle, int attIndex, [System.Runtime.InteropServices.In, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)] string attLabelStr, int attLabelStrLen);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPSCSRSeqAtom_deleteAttachments(int handle);

		[System.Runtime.InteropServices.DllImport("ppchemapi.dll")]
		private static extern void PPSCSRSeqAtom_deleteAttachment(int handle, int attIndex);

		public PPSCSRSeqAtom()
		{
			m_handle = PPSCSRSeqAtom_create();
		}
		
		~PPSCSRSeqAtom()
		{
			// Dispose does not suppress finalization, so this can run after an explicit Dispose.
			// The -1 written there keeps the native object from being destroyed twice.
			Dispose();
		}
		
		public int GetHandle()
		{
			return m_handle;
		}
		
		public override void Dispose()
		{
			// Only positive handles are destroyed. A handle of 0 or below from create, or the -1
			// left by an earlier Dispose, is never passed to destroy.
			if (m_handle > 0) PPSCSRSeqAtom_destroy(m_handle);
			m_handle = -1;
		}

		public override int GetSeqID()
		{
			return PPSCSRSeqAtom_getSeqID(m_handle);
		}

        public override int GetNumAttachments()
		{
			return PPSCSRSeqAtom_getNumAttachments(m_handle);
		}

		public override int GetAttachmentAtom(int index)
		{
			return PPSCSRSeqAtom_getAttachmentAtom(m_handle, index);
		}

		public override string GetAtomLabel()
		{
			System.IntPtr valueStr;
			int valueStrLen;
			// The native side fills in both a pointer and a length. Nothing here frees the
			// pointer; the two values are only handed to NativeUtils to build the managed string.
			PPSCSRSeqAtom_getAtomLabel_JNA(m_handle, out valueStr, out valueStrLen);
			return NativeUtils.GetStringFromIntPtr(valueStr, valueStrLen);
		}

		public override string GetTemplateClass()
		{
			System.IntPtr valueStr;
			int valueStrLen;
			PPSCSRSeqAtom_getTemplateClass_JNA(m_handle, out valueStr, out valueStrLen);
			return NativeUtils.GetStringFromIntPtr(valueStr, valueStrLen);
		}

		public override string GetAttachmentLabel(int index)
		{
			System.IntPtr valueStr;
			int valueStrLen;
			PPSCSRSeqAtom_getAttachmentLabel_JNA(m_handle, index, out valueStr, out valueStrLen);
			return NativeUtils.GetStringFromIntPtr(valueStr, valueStrLen);
		}

		public override void SetAtomLabel(string labelStr)
		{
			// The length sent is the managed string's Length. A null argument throws
			// NullReferenceException on .Length before the native call is made.
			PPSCSRSeqAtom_setAtomLabel(m_handle, labelStr, labelStr.Length);
		}

		public override void SetSeqID(int id)
		{
			PPSCSRSeqAtom_setSeqID(m_handle, id);
		}

		public override void SetTemplateClass(string templateClassStr)
		{
			PPSCSRSeqAtom_setTemplateClass(m_handle, templateClassStr, templateClassStr.Length);
		}

		public override void AddAttachment(int atomIndex, string attLabelStr)
		{
			// The atom index and label go to the native object as one attachment entry.
			// GetNumAttachments, GetAttachmentAtom and GetAttachmentLabel read entries back by
			// index.
			PPSCSRSeqAtom_addAttachment(m_handle, atomIndex, attLabelStr, attLabelStr.Length);
		}

		public override void SetAttachmentAtom(int attIndex, int atomIndex)
		{
			PPSCSRSeqAtom_setAttachmentAtom(m_handle, attIndex, atomIndex);
		}

		public override void SetAttachmentLabel(int attIndex, string attLabelStr)
		{
			PPSCSRSeqAtom_setAttachmentLabel(m_handle, attIndex, attLabelStr, attLabelStr.Length);
		}

		public override void DeleteAttachments()
		{
			PPSCSRSeqAtom_deleteAttachments(m_handle);
		}

		public override void DeleteAttachment(int attIndex)
		{
			PPSCSRSeqAtom_deleteAttachment(m_handle, attIndex);
		}
	}
}
