/*
 * Pairs where a calibration target sits on screen with where the camera saw it, and keeps their
 * difference as a correction vector. The constructors and both setters recompute that vector, and
 * Load and Save read and write the three stored positions in one fixed order.
 */
#region Using Directives

using System.IO;

using Bespoke.Common;
using Bespoke.Common.LinearAlgebra;

#endregion Using Directives

namespace Bespoke.MultiTouch.Framework
{
    public class CalibrationPoint
    {
        /// <summary>
        /// Always ScreenPosition minus CameraPosition; the correction vector has no setter and is
        /// only ever recomputed from those two fields.
        /// </summary>
        private Vector2 mScreenPosition;
        private Vector2 mCorrectionVector;
        private Vector2 mCameraPosition;
        private Vector2 mTexturePosition;

        public Vector2 ScreenPosition
        {
            get { return this.mScreenPosition; }
            set
            {
                this.mScreenPosition = value;
                this.mCorrectionVector = this.mScreenPosition - this.mCameraPosition;
            }
        }

        public Vector2 CorrectionVector
        {
            get { return this.mCorrectionVector; }
        }

        public Vector2 CameraPosition
        {
            get { return this.mCameraPosition; }
            set
            {
                this.mCameraPosition = value;
                // Keeps the correction vector up to date, as setting ScreenPosition does.
                this.mCorrectionVector = this.mScreenPosition - this.mCameraPosition;
            }
        }

        public Vector2 TexturePosition
        {
            get { return this.mTexturePosition; }
            set { this.mTexturePosition = value; }
        }

        /// <summary>
        /// The camera position starts at zero and the texture position is offset from the screen
        /// position: for screen (100, 50) and offset (5, 5) the texture is (105, 55) and the
        /// correction vector is (100, 50).
        /// </summary>
        public CalibrationPoint(Vector2 screenPosition, Vector2 textureOffset)
            : this(screenPosition, Vector2.Zero, screenPosition + textureOffset)
        {
        }

        public CalibrationPoint(Vector2 screenPosition, Vector2 cameraPosition, Vector2 texturePosition)
        {
            this.mScreenPosition = screenPosition;
            this.mCameraPosition = cameraPosition;
            this.mCorrectionVector = this.mScreenPosition - this.mCameraPosition;
            this.mTexturePosition = texturePosition;
        }

        /// <summary>
        /// Reads screen, camera and texture in the order Save writes them; the correction vector is
        /// not stored in the stream but rebuilt by the constructor, so changing either method's
        /// order breaks files written by the other.
        /// </summary>
        public static CalibrationPoint Load(BinaryReader reader)
        {
            Assert.ParamIsNotNull("reader", reader);
            Vector2 screenPosition = Vector2.Load(reader);
            Vector2 cameraPosition = Vector2.Load(reader);
            Vector2 texturePosition = Vector2.Load(reader);
            return new CalibrationPoint(screenPosition, cameraPosition, texturePosition);
        }

        public void Save(BinaryWriter writer)
        {
            Assert.ParamIsNotNull("writer", writer);
            this.mScreenPosition.Save(writer);
            this.mCameraPosition.Save(writer);
            this.mTexturePosition.Save(writer);
        }
    }
}
