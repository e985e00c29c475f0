// Stand-in for Unity.Collections' NativeArray and Unity.Jobs' JobHandle (not Unity's code): a NativeArray is a
// managed array behind a struct (copies of the struct share it, as with Unity's), and jobs run at once.
using System;

namespace Unity.Collections
{
	public enum Allocator { Invalid, None, Temp, TempJob, Persistent }
	public enum NativeArrayOptions { UninitializedMemory, ClearMemory }

	public struct NativeArray<T> : IDisposable where T : struct
	{
		T[] items;
		public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory) { items = new T[length]; }
		public NativeArray(T[] array, Allocator allocator) { items = (T[])array.Clone(); }

		public int Length => items.Length;
		public T this[int index] { get => items[index]; set => items[index] = value; }
		public void CopyFrom(T[] array)
		{
			if (array.Length != items.Length) throw new ArgumentException("source and destination length must be the same");
			Array.Copy(array, items, array.Length);
		}
		public void Dispose()
		{
			if (items == null) throw new ObjectDisposedException("The NativeArray has been deallocated");
			items = null;
		}
	}
}

namespace Unity.Jobs
{
	public struct JobHandle { }
}

namespace UnityEngine.Jobs { internal static class NamespaceAnchor { } }
