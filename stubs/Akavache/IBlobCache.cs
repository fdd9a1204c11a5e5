// Stand-in for Akavache.IBlobCache (Akavache): a key/value store of byte blobs with an optional expiry, answering through observables.
using System;
using System.Reactive;

namespace Akavache
{
    public interface IBlobCache
    {
        /// <summary>Stores data under key, replacing what was there; it expires at absoluteExpiration, if given.</summary>
        IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null);

        /// <summary>The data under key; errors with KeyNotFoundException when there is none or it has expired.</summary>
        IObservable<byte[]> Get(string key);
    }
}
