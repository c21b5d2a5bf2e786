/*
 * Holds one pinned 64 KiB managed array that other code can reach by address. The array is split
 * into a data area at the front and a 256-byte control region at the end. Properties read and
 * write the control region at fixed offsets: one-byte flags, 32-bit and 64-bit counters read with
 * BitConverter, a state value and a 16-byte MD5 digest. Write copies bytes to the start of the
 * data area, and ReadString decodes DataLength bytes from there as UTF-8. Recycle zeroes the
 * control region, and the constructor calls it right after pinning.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Valvador.Http
{
    /// <summary>
    /// http://docs.unity3d.com/Documentation/Manual/ReducingSizeDiscussion.html
    /// iOS AOT Compile 시
    /// Marshal.Copy 사용시 Segmentation Fault 발생
    /// Buffer.BlockCopy, BitConverter 등 함수 사용 필요
    /// 
    /// TCP Server <-> Native DLL <-> Unity Memory(Managed Heap) 복사 회수 축소 기법
    /// Native DLL에서 직접 고정된 Managed Heap 버퍼에 데이터를 쓰게 되면
    /// 메모리 복사 회피가 가능하다.
    /// 프로젝트에 IosSharedBuffer.m을 추가해야 함을 주의
    /// </summary>
    class IosSharedBuffer : IDisposable
    {
        #region static

        /// <summary>
        /// 64 * 1024 is 65536 bytes, so BufferSize is 65536 - 256 = 65280, the same value as
        /// ControlRegionPos.
        /// </summary>
        public const Int32 TotalSize = 64 * 1024;
        private const Int32 ControlRegionSize = 256;
        public const Int32 BufferSize = TotalSize - ControlRegionSize;

        private const Int32 ControlRegionPos = TotalSize - ControlRegionSize;
        /// <summary>
        /// These offsets are relative to ControlRegionPos, so DataLength starts at absolute byte
        /// 65280 and the abort flag is byte 65535, the last one.
        /// </summary>
        private const Int32 DataLengthOffset = 0; //4byte
        private const Int32 DataReadOffset   = 4; //4byte
        private const Int32 StateOffset  = 8; //4byte
        private const Int32 TotalReadOffset = 16; //8byte
        private const Int32 TotalWriteOffset = 24; //8byte
        private const Int32 MD5Offset = 32; //16byte
        private const Int32 FileFlagOffset = 252; //1byte
        private const Int32 MD5FlagOffset = 253; //1byte
        private const Int32 GZipFlagOffset = 254; //1 byte
        private const Int32 AbortFlagOffset = 255; //1 byte

        #endregion

        private Byte[] buffer;
        /// <summary>
        /// The pinned handle stops the array from moving, so the address from AddrOfPinnedObject
        /// stays fixed until Dispose frees the handle.
        /// </summary>
        private GCHandle handle;

        #region constructor/destructor

        public IosSharedBuffer()
        {
            buffer = new Byte[TotalSize];
            handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            Recycle();

        }

        #endregion

        #region Properties

        public Byte[] Data { get { return buffer; } }
        public IntPtr AddrOfPinnedObject { get { return this.handle.AddrOfPinnedObject(); } }

        public Boolean Aborted
        {
            get { return GetFlag(AbortFlagOffset); }
            set { SetFlag(AbortFlagOffset, value); }
        }

        public Boolean InflateGZip
        {
            get { return GetFlag(GZipFlagOffset); }
            set { SetFlag(GZipFlagOffset, value); }
        }

        public Boolean ComputeMD5
        {
            get { return GetFlag(MD5FlagOffset); }
            set { SetFlag(MD5FlagOffset, value); }
        }
        public Boolean WriteToFile
        {
            get { return GetFlag(FileFlagOffset); }
            set { SetFlag(FileFlagOffset, value); }
        }

		public Int32 DataLength { get { return GetInteger(DataLengthOffset); } }
		public Int32 DataRead { get { return GetInteger(DataReadOffset); } }
		/// <summary>
		/// The 32-bit value is cut to its low 16 bits before the enum cast.
		/// </summary>
		public HttpRequestStates State { get { return (HttpRequestStates)(UInt16)GetInteger(StateOffset); } }
		public Int64 TotalRead { get { return GetLong(TotalReadOffset); } }
		public Int64 TotalWrite { get { return GetLong(TotalWriteOffset); } }

        public String MD5 
        { 
            get 
            {
                if (!ComputeMD5)
                    return null; 

                // Produces 32 lowercase hex characters from the 16 digest bytes, with
                // BitConverter's dashes removed.
                return BitConverter.ToString(buffer, ControlRegionPos + MD5Offset, 16).Replace("-", String.Empty).ToLower();
            }
        }
        #endregion

        ~IosSharedBuffer()
        {
            Dispose(false);
        }

        #region local methods

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(Boolean disposing)
        {
            // Runs from both Dispose and the finalizer, and GC.SuppressFinalize in Dispose keeps
            // the finalizer from freeing the handle a second time.
            handle.Free();
            buffer = null;
        }

        private Boolean GetFlag(Int32 pos)
        {
            return buffer[ControlRegionPos + pos] == 0 ? false : true;
        }

        private void SetFlag(Int32 pos, Boolean value)
        {
            buffer[ControlRegionPos + pos] = value ? (Byte)1 : (Byte)0;	
        }

        private Int32 GetInteger(Int32 pos)
        {
            return BitConverter.ToInt32(buffer, ControlRegionPos + pos);		
        }
        private Int64 GetLong(Int32 pos)
        {
            return BitConverter.ToInt64(buffer, ControlRegionPos + pos);			
        }

        public String ReadString()
        {
            // The length is read from the control region, because Write only copies bytes and
            // never sets DataLength.
            Int32 length = DataLength;

            if (length == 0)
                return String.Empty;

            return Encoding.UTF8.GetString(buffer, 0, length);
        }

		public void Write(Byte[] data)
        {
            // Data may fill the data area up to ControlRegionPos but can never overwrite the
            // control bytes.
            if (data.Length > ControlRegionPos)
                throw new ArgumentException("Too large data");
            
            Buffer.BlockCopy(data, 0, buffer, 0,data.Length);
        }

        public void Recycle()
        {
            // 65280 equals ControlRegionPos, so this clears every flag and counter while leaving
            // the data bytes as they were.
            for (Int32 i = 65280; i < TotalSize; i++)
                buffer[i] = 0;
        }

        #endregion
    }
}
