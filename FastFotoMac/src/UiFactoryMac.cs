/*
 * Builds windows for the shared factory by invoking the requested type's parameterless
 * constructor; the base receives the entry assembly.
 */
using System;
using System.Reflection;
using AppKit;
using FastFotoCore.Ui;
using FastFotoCore.Ui.UiInterface;

namespace FastFotoMac
{
	public class UiFactoryMac : UiFactory
	{
		public UiFactoryMac () : base (Assembly.GetEntryAssembly ()){}
		
		protected override IWindow DoCreateWindow (Type windowType)
		{
			return Activator.CreateInstance (windowType) as IWindow;
		}
	}
}
