/*
 * Describes a source of FFT results: its input mode, spectrum ids and labels, plus events raised
 * for each new result and whenever the labels change.
 */
using System;
using System.Collections.Generic;

namespace qualelia.View.FFT
{
    public delegate void ObserverResult(ObserverData data);

    public enum InputMode { Time = 0, Speed = 1, Length = 2 };

    public interface IObservedFFT
    {
        InputMode InputMode { get; }
        List<string> SpectrumIds { get; }
        List<ObserverLabel> Labels { get; }

        event ObserverResult NewResult;
        event EventHandler LabelsChanged;
    }
}
