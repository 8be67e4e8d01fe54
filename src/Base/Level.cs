/*
 * Holds one labyrinth level's data (ball start, goal, obstacles, holes, thumbnails and best time)
 * in a form XmlSerializer reads and writes. BestTime is the in-memory value and is skipped by the
 * serializer. DurationXml serializes the same backing field as an XML duration string, so the two
 * properties always agree. Obstacles and Holes start as empty lists, so a new level can be
 * enumerated without null checks.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Collision.Shapes;
using Labyrinth.Shapes;
using System.Xml.Serialization;
using System.Xml;

namespace Labyrinth.@base
{
    public class Level
    {
        /// <summary>
        /// Starts empty rather than null; the setter can still replace the whole list.
        /// </summary>
        private List<RecObstacle> _obstacles = new List<RecObstacle>();
        private List<Hole> _holes = new List<Hole>();
        private TimeSpan _bestTime;
        
        public int Id 
        {
            get; 
            set;
        }

        public Point BallPosition 
        {
            get; 
            set; 
        }

        public Point GoalPosition 
        { 
            get; 
            set;
        }            

        public string Name 
        {
            get; 
            set;
        }

        [XmlIgnore]
        public TimeSpan BestTime
        {
            get
            {
                return _bestTime;
            }

            set
            {
                _bestTime = value;
            }
        }

        /// <summary>
        /// Written as the BestTime element through XmlConvert, so 90 seconds is stored as "PT1M30S"
        /// and read back to the same TimeSpan.
        /// </summary>
        [XmlElement("BestTime", DataType = "duration")]
        public string DurationXml
        {
            get
            {
                return XmlConvert.ToString(_bestTime);
            }

            set
            {
                // A missing or empty value resets the best time to zero instead of reaching
                // XmlConvert.ToTimeSpan, which throws FormatException on text it cannot parse.
                if (string.IsNullOrEmpty(value))
                {
                    _bestTime = TimeSpan.Zero;
                }
                else
                {
                    TimeSpan ts = XmlConvert.ToTimeSpan(value);
                    if (_bestTime == ts)
                    {
                        return;
                    }
                    _bestTime = ts;
                }
            }
        }

        public int RouteID
        {
            get; 
            set;
        }

        public float Distance
        {
            get; 
            set;
        }

        public List<RecObstacle> Obstacles 
        { 
            get{ return _obstacles; }
            set { _obstacles = value; } 
        }

        public List<Hole> Holes
        {
            get { return _holes; }
            set { _holes = value; }
        }

        public byte[] Thumbnail
        {
            get;
            set;
        }

        public byte[] ThumbnailBW
        {
            get;
            set;
        }
    }
}
