/*
 * A named, disposable producer of signals with Start and Stop controls.
 */
namespace JalteLio.Companion.Signals;

using System;

internal interface ISignalSource : IDisposable {
    string Name { get; }

    event Action<Signal> SignalRaised;

    void Start();

    void Stop();
}
