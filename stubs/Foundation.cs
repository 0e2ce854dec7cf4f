// Stand-in for the Windows Runtime Bluetooth LE API and radio: events, deferrals and byte buffers.
using System;
using System.Threading;
using Windows.Storage.Streams;

namespace Windows.Foundation
{
	public delegate void TypedEventHandler<TSender, TResult>(TSender sender, TResult args);

	public class Deferral
	{
		Action completed;

		internal Deferral(Action completed)
		{
			this.completed = completed;
		}

		public void Complete()
		{
			Interlocked.Exchange(ref completed, null)?.Invoke();
		}
	}
}

namespace Windows.Storage.Streams
{
	public interface IBuffer
	{
	}

	internal class ByteBuffer : IBuffer
	{
		internal readonly byte[] Bytes;

		internal ByteBuffer(byte[] bytes)
		{
			Bytes = bytes;
		}
	}
}

namespace System.Runtime.InteropServices.WindowsRuntime
{
	public static class WindowsRuntimeBufferExtensions
	{
		public static IBuffer AsBuffer(this byte[] source)
		{
			return new ByteBuffer(source);
		}

		/// <summary>
		/// Only buffers made by this AsBuffer convert; any other IBuffer fails the cast, unlike the
		/// real extension.
		/// </summary>
		public static byte[] ToArray(this IBuffer source)
		{
			return (byte[])((ByteBuffer)source).Bytes.Clone();
		}
	}
}

namespace Windows.Security.Cryptography
{
	public static class CryptographicBuffer
	{
	}
}
