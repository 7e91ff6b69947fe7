/*
 * Runs the native 2D coordinate layout from ppchemapi.dll for a molecule or a reaction, holding
 * one native calculator handle and one PPException whose handle is passed to every call that can
 * fail. The setters only forward their values to the native calculator; they return nothing and
 * report no errors. When a calculation or template query returns 0, the shared PPException is
 * asked to throw the error recorded for that call. Inputs must be the PP implementations of
 * Molecule and Reaction, since their native handles are read through a downcast.
 */
using System;
using System.Runtime.InteropServices;

namespace CytaTor
{
	class PPCalc2DCoords : Calc2DCoords
	{
		/// <summary>
		/// Native calculator handle; -1 after Dispose.
		/// </summary>
		int m_handle;
		/// <summary>
		/// Error holder shared by the calculation and template-query calls: its handle goes into
		/// the native call, and Throw is called on it when that call returns 0.
		/// </summary>
		PPException m_ppException;

		#region native calls

		[DllImport("ppchemapi.dll", EntryPoint = "PPCalc2DCoords_create")]
		private extern static int PPCalc2DCoords_create();
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalc2DCoords_destroy")]
		private extern static int PPCalc2DCoords_destroy(int handle);
		/// <summary>
		/// The wrappers treat a 0 result from the _JNA entry points as failure and then call Throw
		/// on the exception whose handle was passed last.
		/// </summary>
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalc2DCoords_Calc2DCoords_JNA")]
		private extern static int PPCalc2DCoords_Calc2DCoords_JNA(int handle, int molHandle, int exceptionHandle);
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalc2DCoords_Calc2DCoordsForReaction_JNA")]
		private extern static int PPCalc2DCoords_Calc2DCoordsForReaction_JNA(int handle, int rxnHandle, int exceptionHandle);
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalc2DCoords_SetEvvitecTemplateDirectory")]
		private extern static void PPCalc2DCoords_SetEvvitecTemplateDirectory(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string sciTemplatePath);
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalc2DCoords_SetUserTemplatesDirectory")]
		private extern static void PPCalc2DCoords_SetUserTemplatesDirectory(int handle, [In, MarshalAs(UnmanagedType.LPStr)] string userTemplatesPath);
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalc2DCoords_SetUseTemplates")]
		private extern static void PPCalc2DCoords_SetUseTemplates(int handle, bool useTemplates);
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalc2DCoords_SetShowTemplateSmiles")]
		private extern static void PPCalc2DCoords_SetShowTemplateSmiles(int handle, bool showTemplateSmiles);
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalc2DCoords_SetResolveBumps")]
		private extern static void PPCalc2DCoords_SetResolveBumps(int handle, bool resolveBumps);
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalc2DCoords_SetResolveBumpsOnly")]
		private extern static void PPCalc2DCoords_SetResolveBumpsOnly(int handle, bool resolveBumpsOnly);
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalc2DCoords_SetShowBumpInfo")]
		private extern static void PPCalc2DCoords_SetShowBumpInfo(int handle, bool showBumpInfo);
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalc2DCoords_SetBumpDistance")]
		private extern static void PPCalc2DCoords_SetBumpDistance(int handle, double bumpDistance);
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalc2DCoords_SetResolveBumpsOption")]
		private extern static void PPCalc2DCoords_SetResolveBumpsOption(int handle, int bumpOption, bool option);
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalc2DCoords_SetUseSageCoords")]
		private extern static void PPCalc2DCoords_SetUseSageCoords(int handle, bool useSageCoords);
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalc2DCoords_SetSageTemplatesKeepOrientation")]
		private extern static void PPCalc2DCoords_SetSageTemplatesKeepOrientation(int handle, bool keepOrient);
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalc2DCoords_SetSageTemplatesUniqueMapsOnly")]
		private extern static void PPCalc2DCoords_SetSageTemplatesUniqueMapsOnly(int handle, bool uniqueOnly);
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalc2DCoords_AddSageTemplateQueryMol_JNA")]
		private extern static int PPCalc2DCoords_AddSageTemplateQueryMol_JNA(int handle, int molHandle, int exceptionHandle);
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalc2DCoords_ClearSageTemplateQueries")]
		private extern static void PPCalc2DCoords_ClearSageTemplateQueries(int handle);
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalc2DCoords_SetNonCircularBigRings")]
		private extern static void PPCalc2DCoords_SetNonCircularBigRings(int handle, bool nonCircularRings);
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalc2DCoords_SetTerminalBondLength")]
		private extern static void PPCalc2DCoords_SetTerminalBondLength(int handle, double length);
		[DllImport("ppchemapi.dll", EntryPoint = "PPCalc2DCoords_SetTerminalBondLengthToHydrogen")]
		private extern static void PPCalc2DCoords_SetTerminalBondLengthToHydrogen(int handle, double length);
	#endregion

	/// <summary>
	/// Both the native calculator and the exception holder are created here, so every method can
	/// rely on them until Dispose.
	/// </summary>
	public PPCalc2DCoords()
		{
			m_handle = PPCalc2DCoords_create();
			m_ppException = new PPException();
		}

		~PPCalc2DCoords()
		{
			Dispose();
		}

		/// <summary>
		/// Destroys the native calculator once, with the handle reset to -1, and disposes the
		/// exception holder; the finalizer calls this as well.
		/// </summary>
		public override void Dispose()
		{
			if (m_handle > 0)
				PPCalc2DCoords_destroy(m_handle);
			m_handle = -1;
			m_ppException.Dispose();
		}

		/// <summary>
		/// A Molecule that is not a PPMolecule fails the cast, and that failure, like any exception
		/// from the native call, is rethrown as SEHException with the original message appended.
		/// The method never returns false: the outcome is either true or an exception.
		/// </summary>
		public override bool Calculate2DCoords(Molecule mol)
		{
			int retVal;
			try
			{
				PPMolecule molImpl = (PPMolecule)mol;
				int molHandle = molImpl.GetHandle();
				retVal = PPCalc2DCoords_Calc2DCoords_JNA(m_handle, molHandle, m_ppException.GetHandle());
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.SEHException("Failed to get 2D coords: " + ex.Message);
			}
			// Checked outside the try so that the error raised by Throw is not caught and
			// rewrapped as SEHException.
			if (retVal == 0)
			{
				m_ppException.Throw();
			}
			return true;
		}

		/// <summary>
		/// Reaction counterpart of the molecule overload, with the same cast, wrapping and error
		/// handling.
		/// </summary>
		public override bool Calculate2DCoords(Reaction rxn)
		{
			int retVal;
			try
			{
				PPReaction rxnImpl = (PPReaction)rxn;
				int rxnHandle = rxnImpl.GetHandle();
				retVal = PPCalc2DCoords_Calc2DCoordsForReaction_JNA(m_handle, rxnHandle, m_ppException.GetHandle());
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.SEHException("Failed to get 2D coords: " + ex.Message);
			}
			if (retVal == 0)
			{
				m_ppException.Throw();
			}

			return true;
		}

		/// <summary>
		/// Template paths are marshalled as ANSI C strings.
		/// </summary>
		public override void SetEvvitecTemplateDirectory(String sciTemplatePath)
		{
			PPCalc2DCoords_SetEvvitecTemplateDirectory(m_handle, sciTemplatePath);
		}

		public override void SetUserTemplatesDirectory(String userTemplatesPath)
		{
			PPCalc2DCoords_SetUserTemplatesDirectory(m_handle, userTemplatesPath);
		}

		/// <summary>
		/// Boolean arguments use the default DllImport bool marshalling, a 4-byte Win32 BOOL.
		/// </summary>
		public override void SetUseTemplates(Boolean useTemplates)
		{
			PPCalc2DCoords_SetUseTemplates(m_handle, useTemplates);
		}

		public override void SetShowTemplateSmiles(Boolean showTemplateSmiles)
		{
			PPCalc2DCoords_SetShowTemplateSmiles(m_handle, showTemplateSmiles);
		}

		public override void SetResolveBumps(Boolean resolveBumps)
		{
			PPCalc2DCoords_SetResolveBumps(m_handle, resolveBumps);
		}

		public override void SetResolveBumpsOnly(Boolean resolveBumpsOnly)
		{
			PPCalc2DCoords_SetResolveBumpsOnly(m_handle, resolveBumpsOnly);
		}

		public override void SetShowBumpInfo(Boolean showBumpInfo)
		{
			PPCalc2DCoords_SetShowBumpInfo(m_handle, showBumpInfo);
		}

		/// <summary>
		/// The distance is passed on unchanged; no range is checked here.
		/// </summary>
		public override void SetBumpDistance(double bumpDistance)
		{
			PPCalc2DCoords_SetBumpDistance(m_handle, bumpDistance);
		}

		/// <summary>
		/// The option crosses as its int value together with its on/off flag, so each option is
		/// switched by its own call.
		/// </summary>
		public override void SetResolveBumpsOption(Calc2DCoords.ResolveBumpsOption bumpOption, Boolean optionVal)
		{
			PPCalc2DCoords_SetResolveBumpsOption(m_handle, (int)bumpOption, optionVal);
		}

		public override void SetUseSageCoords(Boolean useSageCoords)
		{
			PPCalc2DCoords_SetUseSageCoords(m_handle, useSageCoords);
		}

		public override void SetSageTemplatesKeepOrientation(Boolean keepOrient)
		{
			PPCalc2DCoords_SetSageTemplatesKeepOrientation(m_handle, keepOrient);
		}

		public override void SetSageTemplatesUniqueMapsOnly(Boolean uniqueOnly)
		{
			PPCalc2DCoords_SetSageTemplatesUniqueMapsOnly(m_handle, uniqueOnly);
		}

		/// <summary>
		/// Unlike the calculations, a failed cast here is not wrapped, and a 0 native result goes
		/// straight to Throw.
		/// </summary>
		public override void AddSageTemplateQuery(Molecule mol)
		{
			PPMolecule molImpl = (PPMolecule)mol;
			int molHandle = molImpl.GetHandle();
			if (PPCalc2DCoords_AddSageTemplateQueryMol_JNA(m_handle, molHandle, m_ppException.GetHandle()) == 0)
			{
				m_ppException.Throw();
			}
		}

		/// <summary>
		/// Counterpart to AddSageTemplateQuery; takes no error handle and reports nothing back.
		/// </summary>
		public override void ClearSageTemplateQueries()
		{
			PPCalc2DCoords_ClearSageTemplateQueries(m_handle);
		}

		public override void SetNonCircularBigRings(Boolean nonCircularRings)
		{
			PPCalc2DCoords_SetNonCircularBigRings(m_handle, nonCircularRings);
		}

		/// <summary>
		/// Both terminal-length setters pass the value on unchecked; the hydrogen variant has its
		/// own native setting.
		/// </summary>
		public override void SetTerminalBondLength(double length)
		{
			PPCalc2DCoords_SetTerminalBondLength(m_handle, length);
		}

		public override void SetTerminalBondLengthToHydrogen(double length)
		{
			PPCalc2DCoords_SetTerminalBondLengthToHydrogen(m_handle, length);
		}

	}
}
