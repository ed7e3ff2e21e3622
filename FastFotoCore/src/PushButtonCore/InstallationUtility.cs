/*
 * Static entry points for checking, querying and launching push-button programs, each forwarded to
 * the single implementation stored by AssignImplementation. That call must come before any other
 * static member is used, because every member reads _current.
 */
using System;

namespace FastFotoCore.PushButtonCore
{
	public abstract class InstallationUtility
	{
		protected bool isProgramsChanged;
		protected System.Action _onInstallationsUpdated = () => { };

		private static InstallationUtility current {
			get { return _current; }
		}
		/// <summary>
		/// Handlers are added to the delegate of whichever implementation is assigned at that
		/// moment, so handlers added before a later AssignImplementation stay on the old instance.
		/// </summary>
		public static event System.Action onInstallationsUpdated {
			add { _current._onInstallationsUpdated += value; }
			remove { _current._onInstallationsUpdated -= value; }
		}
		static InstallationUtility _current;

		protected InstallationUtility()
		{
		}

		public static void AssignImplementation(InstallationUtility implementation)
		{
			_current = implementation;
		}

		public static void CheckProgramsInstallation()
		{
			current.DoCheckProgramsInstallation();
		}

		public static bool IsProgramInstalled(PushButtonProgram program, out string path)
		{
			return current.DoIsProgramInstalled(program, out path);
		}
		public static bool IsProgramInstalled(PushButtonProgram program)
		{
			return current.DoIsProgramInstalled(program);
		}

		public static void LaunchProgram(PushButtonProgram program)
		{
			current.DoLaunchProgram(program);
		}

		protected abstract void DoCheckProgramsInstallation();
		protected abstract bool DoIsProgramInstalled(PushButtonProgram program);
		protected abstract bool DoIsProgramInstalled(PushButtonProgram program, out string path);
		protected abstract void DoLaunchProgram(PushButtonProgram program);
	}
}
