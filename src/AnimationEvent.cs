/*
 * Holds one timed animation event and fills it field by field, by copying another event, from a
 * row of string values, or from a binary stream. The string-row constructor turns frame counts
 * into seconds and parses the remaining columns in a fixed order. binary_write and binary_read
 * keep their own matching field order. LoadArray reads a count-prefixed list in which each slot
 * carries a presence flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;

namespace RPG
{
    [Serializable]
    public class AnimationEvent : IBinarizable
    {
        public string keyname;
        public string name;
        /// <summary>
        /// In seconds when built from a string row; the other constructors store the value as
        /// given.
        /// </summary>
        public float startTime;
        public float endTime;
        public EventType type;
        /// <summary>
        /// Not set by any constructor and not written or read by the binary methods, so a loaded
        /// event keeps the enum default.
        /// </summary>
        public EventState state;
        public RelativeTo startPosRelativeTo;
        public RelativeTo endPosRelativeTo;
        public Vector3 startPos = Vector3.Zero;
        public Vector3 endPos = Vector3.Zero;
        public float startRot;
        public float endRot;
        public int animationIndex;
        public float damageMultiplier = 1.0f;
        public int targetIndex = 1;
        /// <summary>
        /// binary_write writes exactly zoom[0] and zoom[1], so any array stored here needs at least
        /// two entries.
        /// </summary>
        public int[] zoom = new int[2] { 150, 150 };

        public AnimationEvent(string name, float start, float end, EventType type, 
			RelativeTo startPosRelativeTo, RelativeTo endPosRelativeTo,
			Vector3 startPos, Vector3 endPos, float startRot, float endRot, 
            int animationIndex, float damageMultiplier, int targetIndex, int[] zoom)
        {
            this.name = name;
            startTime = start;
            endTime = end;
            this.type = type;
            this.startPosRelativeTo = startPosRelativeTo;
            this.endPosRelativeTo = endPosRelativeTo;
            this.startPos = startPos;
            this.endPos = endPos;
            this.startRot = startRot;
            this.endRot = endRot;
            this.animationIndex = animationIndex;
            this.damageMultiplier = damageMultiplier;
            this.targetIndex = targetIndex;
            this.zoom = zoom;
        }

        /// <summary>
        /// zoom is assigned by reference, so the copy and the source share one array and a change
        /// to its entries shows in both.
        /// </summary>
        public AnimationEvent(AnimationEvent eve)
        {
            name = eve.name;
            startTime = eve.startTime;
            endTime = eve.endTime;
            type = eve.type;
            startPosRelativeTo = eve.startPosRelativeTo;
            endPosRelativeTo = eve.endPosRelativeTo;
            startPos = eve.startPos;
            endPos = eve.endPos;
            startRot = eve.startRot;
            endRot = eve.endRot;
            animationIndex = eve.animationIndex;
            damageMultiplier = eve.damageMultiplier;
            targetIndex = eve.targetIndex;
            zoom = eve.zoom;
        }

        public AnimationEvent() { }
        /// <summary>
        /// Expects at least 19 values in this order: keyname, name, start frame, length in frames,
        /// two RelativeTo names, start x y z, end x y z, start and end rotation, animation index,
        /// damage multiplier, target index and two zoom values. Fewer values make Dequeue throw;
        /// extra ones are ignored.
        /// </summary>
        public AnimationEvent(string[] values)
        {
            Queue<string> values_Queue = new Queue<string>(values);
            keyname = values_Queue.Dequeue();
            name = values_Queue.Dequeue();

            // The type comes from the name column, matched case-insensitively; a name that is no
            // EventType member makes Enum.Parse throw.
            type = (EventType)Enum.Parse(typeof(EventType), name, true);

            // Start time is in frames
            startTime = floatParseOrNaN(values_Queue.Dequeue()) / 60f;
            // The second time column is a duration, not an end frame: start 30 and length 90 give
            // startTime 0.5 and endTime 2.0 seconds.
            endTime = startTime + floatParseOrNaN(values_Queue.Dequeue()) / 60f;

            startPosRelativeTo = (RelativeTo)Enum.Parse(typeof(RelativeTo), values_Queue.Dequeue(), true);
            endPosRelativeTo = (RelativeTo)Enum.Parse(typeof(RelativeTo), values_Queue.Dequeue(), true);

            float x, y, z;
            x = floatParseOrNaN(values_Queue.Dequeue());
            y = floatParseOrNaN(values_Queue.Dequeue());
            z = floatParseOrNaN(values_Queue.Dequeue());
            startPos = new Vector3(x, y, z);

            x = floatParseOrNaN(values_Queue.Dequeue());
            y = floatParseOrNaN(values_Queue.Dequeue());
            z = floatParseOrNaN(values_Queue.Dequeue());
            endPos = new Vector3(x, y, z);

            startRot = floatParseOrNaN(values_Queue.Dequeue());

            endRot = floatParseOrNaN(values_Queue.Dequeue());

            // Integer columns use Int32.Parse and throw on bad text, while float columns become
            // NaN instead.
            animationIndex = Int32.Parse(values_Queue.Dequeue());

            // Multiplies damage done by this animation.
            damageMultiplier = floatParseOrNaN(values_Queue.Dequeue());

            targetIndex = Int32.Parse(values_Queue.Dequeue());

            zoom = new int[2] { Int32.Parse(values_Queue.Dequeue()), Int32.Parse(values_Queue.Dequeue()) };
        }

        /// <summary>
        /// Uses Single.TryParse under the current culture; text it rejects, such as an empty cell,
        /// becomes NaN rather than an exception.
        /// </summary>
        private float floatParseOrNaN(string v)
        {
            float result = 0;
            if (!Single.TryParse(v, out result))
                result = float.NaN;
            return result;
        }

        /// <summary>
        /// Writes every field except state, with enums as ints. BinaryWriter.Write throws on a null
        /// string, so keyname and name must be set first.
        /// </summary>
        public void binary_write(BinaryWriter bw)
        {
            bw.Write(keyname);
            bw.Write(name);
            bw.Write((int)type);
            bw.Write(startTime);
            bw.Write(endTime);
            bw.Write((int)startPosRelativeTo);
            bw.Write((int)endPosRelativeTo);
            bw.Write(startPos.X);
            bw.Write(startPos.Y);
            bw.Write(startPos.Z);
            bw.Write(endPos.X);
            bw.Write(endPos.Y);
            bw.Write(endPos.Z);
            bw.Write(startRot);
            bw.Write(endRot);
            bw.Write(animationIndex);
            bw.Write(damageMultiplier);
            bw.Write(targetIndex);
            bw.Write(zoom[0]);
            bw.Write(zoom[1]);
        }

        public void binary_read(BinaryReader br)
        {
            keyname = br.ReadString();
            name = br.ReadString();
            type = (EventType)br.ReadInt32();
            startTime = br.ReadSingle();
            endTime = br.ReadSingle();
            startPosRelativeTo = (RelativeTo)br.ReadInt32();
            endPosRelativeTo = (RelativeTo)br.ReadInt32();

            startPos = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
            endPos = new Vector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
            startRot = br.ReadSingle();
            endRot = br.ReadSingle();
            animationIndex = br.ReadInt32();
            damageMultiplier = br.ReadSingle();
            targetIndex = br.ReadInt32();
            zoom = new int[2];
            zoom[0] = br.ReadInt32();
            zoom[1] = br.ReadInt32();
        }

        /// <summary>
        /// Reads an int count, then a bool per slot; true means an event follows, false leaves that
        /// slot null. A count of zero gives an empty array.
        /// </summary>
        public static AnimationEvent[] LoadArray(BinaryReader br)
        {
            int length = br.ReadInt32();
            var animationEvents = new AnimationEvent[length];
            for (int i = 0; i < length; ++i)
            {
                if (br.ReadBoolean())
                {
                    animationEvents[i] = new AnimationEvent();
                    animationEvents[i].binary_read(br);
                }
            }
            return animationEvents;
        }
    }
}
