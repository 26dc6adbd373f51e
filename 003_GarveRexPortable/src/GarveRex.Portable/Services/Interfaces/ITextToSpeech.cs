using System;
using System.Collections.Generic;
using GarveRex.Portable.Model.Helpers;

namespace GarveRex.Portable.Services.Interfaces
{
    /// <summary>
    /// Speech service interface is used to verbally send commands to the user while running, for example to announce the next split, if we are gaining on our pace time etc...
    /// </summary>
    public interface ITextToSpeech : IDisposable
    {
        void Init();
        /// <summary>
        /// The optional settings are nullable, so null leaves locale, pitch, rate and volume unset;
        /// queue defaults to false.
        /// </summary>
        void Speak(string text, bool queue = false, CrossLocale? crossLocale = null, float? pitch = null, float? speakRate = null, float? volume = null);
        IEnumerable<CrossLocale> GetInstalledLanguages();
    }
}
