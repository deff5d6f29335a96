using System;
using System.Runtime.InteropServices;
namespace BlMDevMg
{
	/// <summary>
	/// Dispatch-only event interface. COM clients reach Fire through DispId 1, so that id and the
	/// parameter order must stay as they are.
	/// </summary>
	[Guid("422C48C0-4C74-46F6-B1B1-A028ADF3B54C"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch), TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface _IMobileDevicesEvent
	{
		[DispId(1)]
		void Fire(string evtDevID, string evtDevType, object evtDev, int evtType);
	}

	[ComVisible(false)]
	public delegate void _IMobileDevicesEvent_FireEventHandler(string evtDevID, string evtDevType, object evtDev, int evtType);

	[ComVisible(false), TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface _IMobileDevicesEvent_Event
	{
		void add_Fire(_IMobileDevicesEvent_FireEventHandler value);
		void remove_Fire(_IMobileDevicesEvent_FireEventHandler value);
	}
}
