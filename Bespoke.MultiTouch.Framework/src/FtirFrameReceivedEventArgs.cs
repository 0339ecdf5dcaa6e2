/*
 * Carries a processed FtirFrame to FtirFrameReceived handlers, refusing a null frame.
 */
using System;
using Bespoke.Common;

namespace Bespoke.MultiTouch.Framework
{
	public class FtirFrameReceivedEventArgs : EventArgs
	{
		private FtirFrame mFrame;

		public FtirFrame Frame
		{
			get { return mFrame; }
		}

		public FtirFrameReceivedEventArgs(FtirFrame frame)
		{
			Assert.ParamIsNotNull("frame", frame);
			this.mFrame = frame;
		}
	}
}
