/*
 * Example of the gesture classifier: records (synthesises) Wiimote accelerometer samples of three
 * gestures for player one and two for player two, trains each player's gestures, classifies new
 * samples, saves the whole set to a file, loads it again and classifies the same samples with the
 * loaded set. Usage: Bespoke.GestureClassifier.Example [file] (default gestures.tgs).
 */
using System;
using Bespoke.Common.Wiimote;
using Bespoke.GestureClassifier.Framework;

namespace Bespoke.GestureClassifier.Example
{
	/// <summary>Trains, saves, loads and classifies Wiimote gestures</summary>
	public class Program
	{
		///<summary>The gestures made, by name</summary>
		private static readonly string[] sGestureNames = { "Punch", "Swipe", "Circle" };

		///<summary>Noise and variation of the synthesised samples; seeded so every run is the same</summary>
		private static Random sRandom = new Random(2009);

		///<summary>Start time of the next synthesised sample</summary>
		private static DateTime sClock = new DateTime(2009, 3, 1, 12, 0, 0, DateTimeKind.Utc);

		#region Main Method
		/// <summary>Runs the example</summary>
		/// <param name="args">Optional file name for the trained gesture set</param>
		public static void Main(string[] args)
		{
			string fileName = (args.Length > 0 ? args[0] : "gestures.tgs");

			// Classifying with nothing trained gives an empty result.
			StatisticalClassifier emptyClassifier = new StatisticalClassifier(new TrainedGestureCollection(PlayerIndex.One));
			Console.WriteLine("Nothing trained: {0} match(es)", emptyClassifier.ClassifyGesture(MakeSample("Punch")).Count);

			// Train ten samples of each gesture for player one and two gestures for player two.
			TrainedGestureSet trainedGestureSet = new TrainedGestureSet();
			AddTrainedGestures(trainedGestureSet, PlayerIndex.One, sGestureNames, 10);
			AddTrainedGestures(trainedGestureSet, PlayerIndex.Two, new string[] { "Punch", "Circle" }, 10);

			MultiGesture multiGesture = new MultiGesture("Punch");
			multiGesture.TrainedGestures.Add(PlayerIndex.One, trainedGestureSet.TrainedGestureCollections[PlayerIndex.One]["Punch"]);
			multiGesture.TrainedGestures.Add(PlayerIndex.Two, trainedGestureSet.TrainedGestureCollections[PlayerIndex.Two]["Punch"]);
			trainedGestureSet.AddMultiGesture(multiGesture);

			// New samples, one of each gesture, made after training.
			Gesture[] testSamples = new Gesture[sGestureNames.Length];
			for (int i = 0; i < sGestureNames.Length; i++)
			{
				testSamples[i] = MakeSample(sGestureNames[i]);
			}

			Console.WriteLine("Trained set:");
			Classify(trainedGestureSet, testSamples);

			trainedGestureSet.Save(fileName);
			Console.WriteLine("Saved to {0} ({1} bytes)", fileName, new System.IO.FileInfo(fileName).Length);

			TrainedGestureSet loadedGestureSet = TrainedGestureSet.Load(fileName);
			// Only the samples are saved, so the loaded collections are trained again.
			foreach (TrainedGestureCollection collection in loadedGestureSet.TrainedGestureCollections.Values)
			{
				if (collection.Count > 0)
				{
					collection.SetWeights();
				}
			}

			Console.WriteLine("Loaded set ({0} multi-gesture(s), \"{1}\" for {2} player(s)):",
				loadedGestureSet.MultiGestures.Count, loadedGestureSet.MultiGestures[0].GestureName, loadedGestureSet.MultiGestures[0].TrainedGestures.Count);
			Classify(loadedGestureSet, testSamples);
		}
		#endregion

		#region AddTrainedGestures Method
		/// <summary>Records samples of the named gestures for a player and trains that player's collection</summary>
		private static void AddTrainedGestures(TrainedGestureSet trainedGestureSet, PlayerIndex playerIndex, string[] gestureNames, int samplesPerGesture)
		{
			TrainedGestureCollection collection = trainedGestureSet.TrainedGestureCollections[playerIndex];
			foreach (string gestureName in gestureNames)
			{
				TrainedGesture trainedGesture = new TrainedGesture(gestureName, playerIndex);
				for (int i = 0; i < samplesPerGesture; i++)
				{
					trainedGesture.AddSample(MakeSample(gestureName));
				}

				collection.Add(gestureName, trainedGesture);
			}

			collection.SetWeights();
		}
		#endregion

		#region Classify Method
		/// <summary>Classifies each test sample with each player's gestures and prints the result</summary>
		private static void Classify(TrainedGestureSet trainedGestureSet, Gesture[] testSamples)
		{
			foreach (PlayerIndex playerIndex in new PlayerIndex[] { PlayerIndex.One, PlayerIndex.Two })
			{
				TrainedGestureCollection collection = trainedGestureSet.TrainedGestureCollections[playerIndex];
				StatisticalClassifier classifier = new StatisticalClassifier(collection);
				for (int i = 0; i < testSamples.Length; i++)
				{
					// A gesture the player has not trained goes to the nearest one the player has.
					ClassifiedGestureCollection result = classifier.ClassifyGesture(testSamples[i]);
					Console.WriteLine("  Player {0}: new {1,-6} sample -> {2} ({3}){4}", playerIndex, sGestureNames[i],
						result.Count > 0 ? result[0].GestureName : "no match", result.Count > 0 ? result[0].Probability : 0,
						collection.ContainsKey(sGestureNames[i]) ? "" : "  [" + sGestureNames[i] + " not trained for this player]");
				}
			}
		}
		#endregion

		#region MakeSample Method
		/// <summary>Synthesises one recording of a gesture at about 100 readings a second: the remote rests
		/// flat (gravity on Z), then a punch is a thrust and stop along Y, a swipe a sweep and stop along X,
		/// and a circle a turn in the X-Z plane. Length, strength and timing vary and every reading is noisy.</summary>
		private static Gesture MakeSample(string gestureName)
		{
			Gesture gesture = new Gesture();
			int count = 30 + sRandom.Next(15);
			double strength = 1.5 + sRandom.NextDouble();
			DateTime timeStamp = sClock;
			for (int i = 0; i < count; i++)
			{
				double phase = 2 * Math.PI * i / (count - 1);
				double x = 0, y = 0, z = 1;
				switch (gestureName)
				{
					case "Punch": y = strength * Math.Sin(phase); break;
					case "Swipe": x = strength * Math.Sin(phase); break;
					case "Circle": x = strength * Math.Sin(phase); z = 1 + strength * (Math.Cos(phase) - 1) / 2; break;
				}

				AccelState accelState = new AccelState();
				accelState.X = (float)(x + Noise());
				accelState.Y = (float)(y + Noise());
				accelState.Z = (float)(z + Noise());
				accelState.RawX = ToRaw(accelState.X);
				accelState.RawY = ToRaw(accelState.Y);
				accelState.RawZ = ToRaw(accelState.Z);

				gesture.AddPoint(new WiimotePoint(accelState, new ButtonState(), timeStamp));
				timeStamp = timeStamp.AddMilliseconds(8 + sRandom.Next(5));
			}

			sClock = timeStamp.AddSeconds(1);
			return gesture;
		}

		/// <summary>Gets a small random reading error</summary>
		private static double Noise()
		{
			return (sRandom.NextDouble() - 0.5) * 0.1;
		}

		/// <summary>Gets the raw byte a calibrated reading comes from (zero g at 128, 25 counts per g)</summary>
		private static byte ToRaw(float value)
		{
			return (byte)Math.Max(0, Math.Min(255, 128 + value * 25));
		}
		#endregion
	}
}
