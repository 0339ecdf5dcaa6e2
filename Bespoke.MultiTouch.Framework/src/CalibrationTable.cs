/*
 * Holds a rows-by-columns grid of vectors together with the calibration points it was built from,
 * and stores both in one binary file. The layout is Int32 rows, Int32 columns, the point
 * collection, then every cell row by row; Load reads in that same order, so the two must change
 * together. Save without a name picks a fresh file name from the grid size and the current date.
 */
#region Using Directives

using System;
using System.IO;

using Bespoke.Common;
using Bespoke.Common.LinearAlgebra;

#endregion Using Directives

namespace Bespoke.MultiTouch.Framework
{
    public class CalibrationTable
    {
        /// <summary>
        /// Indexed [row, column]; Rows and Columns are read back from this array's bounds rather
        /// than kept in separate fields.
        /// </summary>
        private Vector2[,] mData;

        private CalibrationPointCollection mCalibrationPoints;

        public int Rows
        {
            get { return mData.GetUpperBound(0) + 1; }
        }

        public int Columns
        {
            get { return mData.GetUpperBound(1) + 1; }
        }

        public CalibrationPointCollection CalibrationPoints
        {
            get { return this.mCalibrationPoints; }
            protected set { this.mCalibrationPoints = value; }
        }

        public Vector2[,] Data
        {
            get { return this.mData; }
        }

        /// <summary>
        /// Row comes first and column second; an index outside the grid fails the asserts before
        /// the array is touched.
        /// </summary>
        public Vector2 this[int screenRow, int screenColumn]
        {
            get
            {
                Assert.IsTrue("0 =< screenRow < Data.Rows", 0 <= screenRow && screenRow < this.Rows);
                Assert.IsTrue("0 =< screenColumn < Data.Columns", 0 <= screenColumn && screenColumn < this.Columns);
                return this.mData[screenRow, screenColumn];
            }
            set
            {
                Assert.IsTrue("0 =< x < Data.Rows", 0 <= screenRow && screenRow < this.Rows);
                Assert.IsTrue("0 =< screenColumn < Data.Columns", 0 <= screenColumn && screenColumn < this.Columns);
                this.mData[screenRow, screenColumn] = value;
            }
        }

        public CalibrationTable(int rows, int columns)
            : this(rows, columns, new CalibrationPointCollection())
        {
        }

        public CalibrationTable(int rows, int columns, CalibrationPointCollection calibrationPoints)
        {
            Assert.ParamIsNotNull(calibrationPoints);
            this.mData = new Vector2[rows, columns];
            this.mCalibrationPoints = calibrationPoints;
        }

        /// <summary>
        /// Checks for the file first so that a missing file raises FileNotFoundException before any
        /// stream is opened.
        /// </summary>
        public static CalibrationTable Load(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException();
            }

            using (FileStream readStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                return Load(new BinaryReader(readStream));
            }
        }

        public static CalibrationTable Load(BinaryReader reader)
        {
            int rows = reader.ReadInt32();
            int columns = reader.ReadInt32();

            // The constructor creates an empty point collection, which is replaced below by the
            // one read from the stream.
            CalibrationTable returnVal = new CalibrationTable(rows, columns);

            // The point collection sits between the dimensions and the cells, so it must be read
            // before the loops.
            returnVal.CalibrationPoints = CalibrationPointCollection.Load(reader);
            for (int y = 0; y < returnVal.Rows; y++)
            {
                for (int x = 0; x < returnVal.Columns; x++)
                {
                    returnVal.Data[y, x] = Vector2.Load(reader);
                }
            }
            return returnVal;
        }

        public void Save()
        {
            DateTime currentTime = DateTime.Now;
            // For a table of 640 columns and 480 rows the base name is "640x480-" followed by the
            // two-digit month, the two-digit day and the year.
            string baseName = String.Format("{0}x{1}-{2:D2}{3:D2}{4}", this.Columns, this.Rows, currentTime.Month, currentTime.Day, currentTime.Year);
            string fileName = this.GetAvailableFileName(baseName);
            this.Save(fileName);
        }

        public void Save(string fileName)
        {
            // FileMode.Create replaces any existing file of that name.
            using (FileStream writeStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                BinaryWriter writer = new BinaryWriter(writeStream);
                writer.Write(this.Rows);
                writer.Write(this.Columns);
                this.mCalibrationPoints.Save(writer);
                for (int y = 0; y < this.Rows; y++)
                {
                    for (int x = 0; x < this.Columns; x++)
                    {
                        Vector2 point = this.mData[y, x];
                        point.Save(writer);
                    }
                }
            }
        }

        /// <summary>
        /// Tries suffixes 1, 2, 3 and so on until "baseName-N.calibration" does not exist; a
        /// relative name is checked against the current directory.
        /// </summary>
        private string GetAvailableFileName(string baseName)
        {
            int index = 0;
            string fileName;
            do
            {
                index++;
                fileName = String.Format("{0}-{1}.calibration", baseName, index);
            }
            while (File.Exists(fileName));
            return fileName;
        }
    }
}
