/*
 * Describes a video format by frame size and frame rate range. Compare orders formats by width,
 * then height, ignoring frame rates. FindSize matches against the static _sizeFind, which must be
 * set before FindSize is used as a predicate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace WelreLio
{
    public struct FormatVideo : IComparer<FormatVideo>
    {
        public Size   _sizeImage;
        public Int32  _nFrameRateMinimum;
        public Int32  _nFrameRateMaximum;
        /// <summary>
        /// One value is shared by every instance, so only one size search can be in progress at a
        /// time.
        /// </summary>
        public static Size _sizeFind;

        public FormatVideo(Size sizeImage, Int32 nFrameRateMinimum, Int32 nFrameRateMaximum)
        {
            _sizeImage = sizeImage;
            _nFrameRateMinimum = nFrameRateMinimum;
            _nFrameRateMaximum = nFrameRateMaximum;
        }

        /// <summary>
        /// The argument is ignored, and every field is set to zero.
        /// </summary>
        public FormatVideo(Int32 dummy_because_structs_cannot_have_zeroparam_ctors)
        {
            _sizeImage = new Size();
            _nFrameRateMinimum = 0;
            _nFrameRateMaximum = 0;
        }

        #region IComparer<FormatVideo> Member

        /// <summary>
        /// For example, 640x480 against 800x600 gives -1, and 640x480 against 640x360 gives 1.
        /// Formats that differ only in frame rate compare as equal.
        /// </summary>
        public int Compare(FormatVideo a, FormatVideo b)
        {
            if (a._sizeImage.Width < b._sizeImage.Width)
            {
                return -1;
            }
            else if (a._sizeImage.Width > b._sizeImage.Width)
            {
                return 1;
            }
            // Width is same
            else if (a._sizeImage.Height < b._sizeImage.Height)
            {
                return -1;
            }
            else if (a._sizeImage.Height > b._sizeImage.Height)
            {
                return 1;
            }
            return 0;
        }

        #endregion

        public static bool FindSize(FormatVideo fmt)
        {
            // Both width and height must match exactly.
            return fmt._sizeImage == _sizeFind;
        }
    }
}
