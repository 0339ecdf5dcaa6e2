/*
 * Example of the ink symbol classifier: draws (synthesises) touch samples of four symbols as
 * strokes of FtirPoints, trains the symbols, classifies new samples, saves the trained symbols to
 * a file, loads them again and classifies the same samples with the loaded symbols.
 * Usage: Bespoke.MultiTouch.InkExample [file] (default symbols.tsc).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Bespoke.MultiTouch.Framework;
using Bespoke.MultiTouch.Framework.Ink;

namespace Bespoke.MultiTouch.InkExample
{
	/// <summary>Trains, saves, loads and classifies ink symbols</summary>
	public class Program
	{
		///<summary>The symbols drawn, by name</summary>
		private static readonly string[] sSymbolNames = { "Line", "Vee", "Ell", "Plus" };

		///<summary>Jitter and variation of the synthesised samples; seeded so every run is the same</summary>
		private static Random sRandom = new Random(2008);

		///<summary>Time of the next synthesised touch point</summary>
		private static DateTime sClock = new DateTime(2008, 11, 1, 9, 0, 0, DateTimeKind.Utc);

		#region Main Method
		/// <summary>Runs the example</summary>
		/// <param name="args">Optional file name for the trained symbols</param>
		public static void Main(string[] args)
		{
			string fileName = (args.Length > 0 ? args[0] : "symbols.tsc");

			// Classifying with nothing trained gives no symbol (null).
			ClassifiedSymbol nothing = new StatisticalClassifier(new TrainedSymbolCollection()).ClassifySymbol(MakeSample("Line"));
			Console.WriteLine("Nothing trained: {0}", nothing == null ? "null" : nothing.Symbol.Symbol);

			TrainedSymbolCollection trainedSymbols = new TrainedSymbolCollection();
			foreach (string symbolName in sSymbolNames)
			{
				TrainedSymbol trainedSymbol = new TrainedSymbol(symbolName);
				for (int i = 0; i < 10; i++)
				{
					trainedSymbol.AddSample(MakeSample(symbolName));
				}
				trainedSymbols.Add(symbolName, trainedSymbol);
			}
			trainedSymbols.SetWeights();

			// New samples, one of each symbol, drawn after training.
			InkSegment[] testSamples = new InkSegment[sSymbolNames.Length];
			for (int i = 0; i < sSymbolNames.Length; i++)
			{
				testSamples[i] = MakeSample(sSymbolNames[i]);
			}

			Console.WriteLine("Trained symbols:");
			Classify(trainedSymbols, testSamples);

			trainedSymbols.Save(fileName);
			Console.WriteLine("Saved to {0} ({1} bytes)", fileName, new System.IO.FileInfo(fileName).Length);

			// Only the samples are saved, so the loaded symbols are trained again.
			TrainedSymbolCollection loadedSymbols = TrainedSymbolCollection.Load(fileName);
			loadedSymbols.SetWeights();

			Console.WriteLine("Loaded symbols ({0}):", loadedSymbols.Count);
			Classify(loadedSymbols, testSamples);
		}
		#endregion

		#region Classify Method
		/// <summary>Classifies each test sample and prints the result</summary>
		private static void Classify(TrainedSymbolCollection trainedSymbols, InkSegment[] testSamples)
		{
			StatisticalClassifier classifier = new StatisticalClassifier(trainedSymbols);
			for (int i = 0; i < testSamples.Length; i++)
			{
				ClassifiedSymbol result = classifier.ClassifySymbol(testSamples[i]);
				Console.WriteLine("  new {0,-4} sample ({1} stroke(s)) -> {2} ({3})", sSymbolNames[i], testSamples[i].Strokes.Length,
					result == null ? "null" : result.Symbol.Symbol, result == null ? 0 : result.Probability);
			}
		}
		#endregion

		#region MakeSample Method
		/// <summary>Synthesises one drawing of a symbol: a line is one stroke to the right, a vee down-right then
		/// up-right, an ell down then right, and a plus a stroke to the right followed by a stroke down. Size,
		/// place and pace vary and every touch point is jittered by a pixel or two.</summary>
		private static InkSegment MakeSample(string symbolName)
		{
			InkSegment inkSegment = new InkSegment();
			int size = 80 + sRandom.Next(60);
			Point origin = new Point(100 + sRandom.Next(200), 100 + sRandom.Next(200));
			switch (symbolName)
			{
				case "Line":
					inkSegment.AddStroke(MakeStroke(origin, new Point(size, 0)));
					break;
				case "Vee":
					inkSegment.AddStroke(MakeStroke(origin, new Point(size / 2, size), new Point(size / 2, -size)));
					break;
				case "Ell":
					inkSegment.AddStroke(MakeStroke(origin, new Point(0, size), new Point(size / 2, 0)));
					break;
				case "Plus":
					inkSegment.AddStroke(MakeStroke(new Point(origin.X, origin.Y + size / 2), new Point(size, 0)));
					inkSegment.AddStroke(MakeStroke(new Point(origin.X + size / 2, origin.Y), new Point(0, size)));
					break;
			}
			return inkSegment;
		}

		/// <summary>Makes a stroke from a start point along the given legs, about 4 pixels a touch point and
		/// 10 milliseconds apart</summary>
		private static Stroke MakeStroke(Point start, params Point[] legs)
		{
			List<FtirPoint> ftirPoints = new List<FtirPoint>();
			double x = start.X, y = start.Y;
			foreach (Point leg in legs)
			{
				int steps = Math.Max(4, (int)(Math.Sqrt(leg.X * leg.X + leg.Y * leg.Y) / 4));
				for (int i = 0; i < steps; i++)
				{
					ftirPoints.Add(new FtirPoint(new Rectangle((int)x + sRandom.Next(-1, 2), (int)y + sRandom.Next(-1, 2), 6, 6), sClock));
					sClock = sClock.AddMilliseconds(8 + sRandom.Next(5));
					x += (double)leg.X / steps;
					y += (double)leg.Y / steps;
				}
			}
			ftirPoints.Add(new FtirPoint(new Rectangle((int)x, (int)y, 6, 6), sClock));

			// The next stroke starts a little later.
			sClock = sClock.AddMilliseconds(200);
			return new Stroke(ftirPoints);
		}
		#endregion
	}
}
