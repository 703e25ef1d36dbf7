// Stand-in for Unity's AsyncGPUReadback and NativeArray: a readback answers on the next frame with the texture's bytes
// (a Texture2D's pixels; a RenderTexture, which holds no pixels here, reads as blank RGBA).
using System;
using System.Collections.Generic;
using Unity.Collections;

namespace UnityEngine.Rendering
{
    public struct AsyncGPUReadbackRequest
    {
        internal byte[] m_Data;
        internal bool m_Error, m_Done;
        public bool hasError => m_Error;
        public bool done => m_Done;
        public int depth => 1;
        public int width { get; internal set; }
        public int height { get; internal set; }
        public void Update() { }
        public NativeArray<T> GetData<T>(int layer = 0) where T : struct
        {
            if (typeof(T) != typeof(byte)) throw new NotSupportedException("GetData<" + typeof(T).Name + "> (only bytes here)");
            return new NativeArray<T>((T[])(object)(byte[])m_Data.Clone(), Allocator.None);
        }
    }

    public static class AsyncGPUReadback
    {
        public static AsyncGPUReadbackRequest Request(Texture src, int mipIndex, TextureFormat dstFormat, Action<AsyncGPUReadbackRequest> callback)
        {
            var req = Read(src);
            Action<float> once = null;
            once = dt => { FrameLoop.EngineUpdate -= once; callback?.Invoke(req); };
            FrameLoop.EngineUpdate += once;
            return req;
        }
        public static AsyncGPUReadbackRequest Request(Texture src, int mipIndex = 0, Action<AsyncGPUReadbackRequest> callback = null)
            => Request(src, mipIndex, TextureFormat.RGBA32, callback);
        static AsyncGPUReadbackRequest Read(Texture src)
        {
            if (src == null) return new AsyncGPUReadbackRequest { m_Error = true, m_Done = true, m_Data = new byte[0] };
            byte[] data = src is Texture2D t ? t.GetRawTextureData() : new byte[Math.Max(0, src.width * src.height * 4)];
            return new AsyncGPUReadbackRequest { m_Data = data, m_Done = true, width = src.width, height = src.height };
        }
    }
}

namespace Unity.Collections
{
    public enum Allocator { Invalid = 0, None = 1, Temp = 2, TempJob = 3, Persistent = 4 }
    public enum NativeArrayOptions { UninitializedMemory = 0, ClearMemory = 1 }

    public struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        T[] m_Array;
        public NativeArray(T[] array, Allocator allocator) { m_Array = (T[])array.Clone(); }
        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory) { m_Array = new T[length]; }
        public int Length => m_Array?.Length ?? 0;
        public T this[int index] { get => m_Array[index]; set => m_Array[index] = value; }
        public void CopyTo(T[] array) => Array.Copy(m_Array, array, Math.Min(m_Array.Length, array.Length));
        public void Dispose() { m_Array = null; }
        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)m_Array).GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
