/*
 * Bridges a COM event source to .NET delegates. The provider treats the source object as a
 * connection point container and finds the connection point on the first subscription. Each added
 * delegate gets its own sink helper, advised on that point, and the helper keeps the returned
 * cookie. Removing a delegate unadvises its sink, and removing the last sink releases the point so
 * a later add starts over. Add and remove both lock the provider instance.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Threading;
namespace BlMDevMg
{
	[ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FHidden)]
	public sealed class _IMobileDevicesEvent_SinkHelper : _IMobileDevicesEvent
	{
		/// <summary>
		/// Cookie returned by Advise, passed back to Unadvise to detach this sink.
		/// </summary>
		public int m_dwCookie;
 		public _IMobileDevicesEvent_FireEventHandler m_FireDelegate;

		/// <summary>
		/// The COM source calls this for each event, and the arguments are forwarded unchanged;
		/// with no delegate set, the event is dropped.
		/// </summary>
		public void Fire(string evtDevID ,string evtDevType ,object evtDev ,int evtType)
		{
			if(m_FireDelegate != null)
			{
				m_FireDelegate(evtDevID, evtDevType, evtDev, evtType);
			}
		}
		internal _IMobileDevicesEvent_SinkHelper() 
		{
			m_dwCookie = 0;
			m_FireDelegate = null;
		
		}
	}

	internal sealed partial class _IMobileDevicesEvent_EventProvider : _IMobileDevicesEvent_Event, IDisposable
	{
		private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
		private System.Collections.ArrayList m_aEventSinkHelpers;
		private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
		private void Init()
		{
			System.Runtime.InteropServices.ComTypes.IConnectionPoint pConnectionPoint = null;
			// Identifies the event interface whose connection point is requested.
			Guid theGuid = new Guid(new byte[] { 0xC0, 0x48, 0x2C, 0x42, 0x74, 0x4C, 0xF6, 0x46, 0xB1, 0xB1, 0xA0, 0x28, 0xAD, 0xF3, 0xB5, 0x4C });
			m_ConnectionPointContainer.FindConnectionPoint(ref theGuid, out pConnectionPoint);
			m_ConnectionPoint = (System.Runtime.InteropServices.ComTypes.IConnectionPoint)pConnectionPoint;
			m_aEventSinkHelpers = new ArrayList();
		}
		public void add_Fire(_IMobileDevicesEvent_FireEventHandler value)
		{
			Monitor.Enter(this);
			try
			{
				// Null both before the first add and after the last remove, so Init runs again in
				// either case.
				if(m_ConnectionPoint == null)
				{
					Init();
				}
				_IMobileDevicesEvent_SinkHelper aSink = new _IMobileDevicesEvent_SinkHelper();
				int dwCookie = 0;
				// If Advise throws, the sink is never added to the list.
				m_ConnectionPoint.Advise(aSink, out dwCookie);
				aSink.m_dwCookie = dwCookie;
				aSink.m_FireDelegate = value;
				m_aEventSinkHelpers.Add(aSink);
			}
			catch
			{
				throw;
			}
			finally
			{
				Monitor.Exit(this);
			}
		}
		public void remove_Fire(_IMobileDevicesEvent_FireEventHandler value)
		{
			Monitor.Enter(this);
			try
			{
				if(m_aEventSinkHelpers != null) 
				{
					int count = m_aEventSinkHelpers.Count;
					int index = 0;
					if(0 < count)
					{
						do
						{
							_IMobileDevicesEvent_SinkHelper aSink = (_IMobileDevicesEvent_SinkHelper) m_aEventSinkHelpers[index];
							// Only the first matching sink is removed, so a delegate added twice
							// needs two removes.
							if(aSink.m_FireDelegate != null && aSink.m_FireDelegate.Equals(value))
							{
								m_aEventSinkHelpers.RemoveAt(index);
								m_ConnectionPoint.Unadvise(aSink.m_dwCookie) ;
								// The count was taken before RemoveAt, so a value of 1 means the
								// list is now empty.
								if(count <= 1)
								{
									System.Runtime.InteropServices.Marshal.ReleaseComObject(m_ConnectionPoint);
									m_ConnectionPoint = null;
									m_aEventSinkHelpers = null;
								}
								break;
							}
							++index;
						}while(index < count);
					}
				}
			}
			catch
			{
				throw;
			}
			finally
			{
				Monitor.Exit(this); 
			}
		}
		public _IMobileDevicesEvent_EventProvider(object objRef)
		{
			// Throws InvalidCastException unless objRef implements IConnectionPointContainer.
			m_ConnectionPointContainer = (System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)objRef;
		}
		public void Dispose()
		{
			typeof(object).GetMethod("Finalize", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(this, null);
			GC.SuppressFinalize(this);
		}
	}
}
