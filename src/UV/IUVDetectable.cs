using UnityEngine;

namespace Project.UV
{
    /// <summary>
    /// Interface for objects that respond to UV light, yielding glowing traces.
    /// </summary>
    public interface IUVDetectable
    {
        /// <summary>
        /// Indicates whether this object currently possesses active biological or material traces
        /// that should glow under UV light.
        /// </summary>
        bool HasActiveTrace { get; }

        /// <summary>
        /// Illuminates the object under UV light.
        /// </summary>
        /// <param name="intensity">UV intensity value from 0.0 to 1.0.</param>
        void Illuminate(float intensity);
    }
}
