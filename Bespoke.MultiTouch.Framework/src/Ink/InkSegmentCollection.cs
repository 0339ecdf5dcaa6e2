using System;
using System.Collections.Generic;
using System.Linq;
using Bespoke.Common;
using System.IO;

namespace Bespoke.MultiTouch.Framework.Ink
{
	/// <summary>
	/// A list of ink segments saved as a 32-bit count followed by each segment in list order.
	/// </summary>
	public class InkSegmentCollection : List<InkSegment>
	{
		#region Load
		/// <summary>
		/// Loads strokes from a file
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns></returns>
		public static InkSegmentCollection Load(string fileName)
		{
			if (!File.Exists(fileName))
			{
				throw new FileNotFoundException();
			}

			using (FileStream stream = new FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
			{
				// The stream is closed on return; the reader itself is not disposed, and the data
				// is fully read before then.
				return InkSegmentCollection.Load(new BinaryReader(stream));
			}
		}
		#endregion

		#region Load
		/// <summary>
		/// Loads strokes from a file
		/// </summary>
		/// <param name="reader"></param>
		/// <returns></returns>
		public static InkSegmentCollection Load(BinaryReader reader)
		{
			InkSegmentCollection sampleCollection = new InkSegmentCollection();
			int itemsToRead = reader.ReadInt32();
			for (int i = 0; i < itemsToRead; i++)
			{
				var sample = InkSegment.Load(reader);
				sampleCollection.Add(sample);
			}

			return sampleCollection;
		}
		#endregion

		#region Save
		/// <summary>
		/// Saves the collection to the file name
		/// </summary>
		/// <param name="fileName"></param>
		public void Save(string fileName)
		{
			using (FileStream stream = new FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
			{
				// The writer is not flushed or disposed; BinaryWriter over a FileStream writes
				// through, and disposing the stream flushes it.
				BinaryWriter writer = new BinaryWriter(stream);
				this.Save(writer);
			}
		}
		#endregion

		#region Save
		/// <summary>
		/// Saves the collection to a stream writer
		/// </summary>
		/// <param name="writer"></param>
		public void Save(BinaryWriter writer)
		{
			writer.Write(this.Count);
			foreach (var strokeSample in this)
			{
				strokeSample.Save(writer);
			}
		}
		#endregion
	}
}
