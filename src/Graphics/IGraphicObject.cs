/*
 * A disposable graphic resource that is notified when the device is lost or reset.
 */
using System;

namespace RocketRacer.Graphics
{
	public interface IGraphicObject : IDisposable
	{
		void OnResetDevice();
		void OnLostDevice();
	}
}
