// Stands in for Mono.Android's Java.Lang/Java.IO/Java.Util and Android.Runtime: the Java object base, files, fd streams, Locale.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer, TransferLocalRef, TransferGlobalRef }
    public interface IJavaObject : IDisposable { IntPtr Handle { get; } }
    [AttributeUsage(AttributeTargets.All)]
    public sealed class PreserveAttribute : Attribute { public bool AllMembers; public bool Conditional; }
}

namespace Java.Lang
{
    // Dispose drops only the handle, as in Mono.Android
    public class Object : Android.Runtime.IJavaObject
    {
        /// <summary>
        /// The handle is always zero here. Mono.Android returns the object's JNI reference.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;
        public void Dispose() => Dispose(true);
        protected virtual void Dispose(bool disposing) { }
    }
    public interface ICharSequence { }
    public class IllegalArgumentException : Exception { public IllegalArgumentException(string message) : base(message) { } }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
    }

    public class FileDescriptor : Java.Lang.Object
    {
        internal readonly Stream S;
        internal FileDescriptor(Stream s) { S = s; }
    }

    // Dispose leaves the descriptor open; -1 at end
    public class FileInputStream : Java.Lang.Object
    {
        readonly FileDescriptor fd;
        public FileInputStream(FileDescriptor fd) { this.fd = fd; }
        /// <summary>
        /// A read with len 0 returns -1 here, as at end of stream. Java returns 0 for it.
        /// </summary>
        public int Read(byte[] b, int off, int len) { int n = fd.S.Read(b, off, len); return n > 0 ? n : -1; }
        public Task<int> ReadAsync(byte[] b, int off, int len) => Task.Run(() => Read(b, off, len));
    }

    public class FileOutputStream : Java.Lang.Object
    {
        readonly FileDescriptor fd;
        public FileOutputStream(FileDescriptor fd) { this.fd = fd; }
        public void Write(byte[] b, int off, int len) { fd.S.Write(b, off, len); fd.S.Flush(); }
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        readonly string lang, country;
        public Locale(string language, string country) { lang = language; this.country = country; }
        public static Locale Default { get; set; } = new Locale("en", "US");
        public override string ToString() => country == "" ? lang : lang + "_" + country;
    }
}
