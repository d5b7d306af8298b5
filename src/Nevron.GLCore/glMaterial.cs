using System;

using System.Runtime.Serialization;

using Nevron.Utility;

namespace Nevron.GLCore
{
    #region GLMaterial
    /// <summary>
    /// Structure GLMaterial.
    /// </summary>
    [Serializable]
    public partial struct GLMaterial : ISerializable
    {
        #region Fields
        /// <summary>
        /// Ambient, diffuse, specular and emission are four-component colour vectors for the
        /// material.
        /// </summary>
        internal GLVector4 _Ambient;
        internal GLVector4 _Diffuse;
        internal GLVector4 _Specular;
        internal GLVector4 _Emission;
        internal Single _Shininess;
        #endregion

        #region Methods

        /// <summary>
        /// Sets the shininess of the material.
        /// </summary>
        /// <param name="s">Shininess</param>
        public void SetShininess(Single s)
        {
            // Shininess is clamped to 0..128, so 200 is stored as 128 and -5 as 0; values already
            // in range are stored unchanged.
            if (s > 128.0f)
                _Shininess = 128.0f;
            else if (s < 0.0f)
                _Shininess = 0.0f;
            else
                _Shininess = s;
        }

        /// <summary>
        /// Returns the shininess of this material.
        /// </summary>
        /// <returns>The shininess of this material.</returns>
        public Single GetShininess()
        {
            // The value returned is always within 0..128 when it was set through SetShininess.
            return _Shininess;
        }
        #endregion
    }
    #endregion
}
