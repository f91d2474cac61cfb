/*
 * Describes random values and the particle generators and particles built from them. Dist stores a
 * centre and a spread, draws samples either uniformly or from a normal curve, and parses and
 * prints a short text form of itself. Particle_Generator_Data and Particle_Data group several Dist
 * values with ids and names. Each writes its Dist fields through Dist's own binary methods in a
 * fixed order that reading must repeat.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Text.RegularExpressions;
using System.Globalization;

namespace RPG
{
	public enum ParticleGeneratorType
	{
		Square,
		Point,
		Fixed
	}
	public struct Dist : IBinarizable
	{
		public enum DistributionType
		{
			rectangular,
			normal
		}
		public float value;
		public float delta;
		DistributionType type;
		/// <summary>
		/// Shared by every Dist and seeded only from the current millisecond, so the seed is one of
		/// 1000 values.
		/// </summary>
		public static Random rangen = new Random(DateTime.Now.Millisecond);
		#region struct Dist
		public Dist(float value, float delta)
			: this(value, delta, DistributionType.rectangular)
		{ }
		public Dist(float value, float delta, DistributionType type)
		{
			this.value = value;
			this.delta = delta;
			this.type = type;
		}
		#endregion struct Dist
		/// <summary>
		/// A zero delta returns value without drawing. Rectangular draws uniformly from [value -
		/// delta, value + delta): with value 5, delta 2 and a draw of 0.25, the result is 3 + 0.25
		/// * 4 = 4. Normal applies the Box-Muller transform to two uniform draws, so delta acts as
		/// the standard deviation.
		/// </summary>
		public float generate()
		{
			if (delta == 0)
				return value;
			switch (type)
			{
			case DistributionType.rectangular:
				double v0 = rangen.NextDouble();
				float lowf = value - delta;
				double v = lowf + ((v0) * 2 * delta);
				return (float)v;
			case DistributionType.normal:
			default:
				v0 = rangen.NextDouble();
				double v1 = rangen.NextDouble();
				double s = Math.Sqrt(-2 * Math.Log(v0)) * Math.Sin(2 * Math.PI * v1);
				return (float)(value + delta * s);
			}
		}
		public Dist to_rad()
		{
			float new_value = MathHelper.ToRadians(this.value);
			float new_delta = MathHelper.ToRadians(delta);
			return new Dist(new_value, new_delta, type);
		}
		public Dist to_grad()
		{
			float new_value = MathHelper.ToDegrees(this.value);
			float new_delta = MathHelper.ToDegrees(delta);
			return new Dist(new_value, new_delta, type);
		}
		/// <summary>
		/// Converts string with one or more characters like. Throws Exception when string has invalid format
		/// <para>75         -> Dist(75, 0)</para>
		/// <para>-72-(-14)  -> Dist(-43, 29) rectangular </para>
		/// <para>-25.7+-4.8 -> Dist(-25.7, 4.8) normal +- </para>
		/// </summary>
		/// <param name="p"></param>
		/// <returns>new structure Dist</returns>
		public static Dist Parse(string p)
		{
			Dist output_dist;
			output_dist = new Dist();

			// Matches a number, then "+-" or "-", then a number. A plain number such as "75" gives
			// no match and takes the single-value branch.
			var matches = Regex.Matches(p, @"(\-?[\.\d]+)(\+\-|\-)(\-?[\.\d]+)");
			if (matches.Count == 0)
			{
				output_dist.value = float.Parse(p, CultureInfo.InvariantCulture);
				output_dist.delta = 0;
			}
			else if (matches.Count > 1 || matches[0].Groups.Count != 4)
			{ // to many matches
				throw new Exception("Could not match distribution with string [" + p + "]");
			}
			else
			{ // 1 match is ok
				var match = matches[0];
				try
				{
					float m1 = float.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
					float m2 = float.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture);
					// For "-72--14": m1 = -72 and m2 = -14, so delta = |(-14) - (-72)| / 2 = 29
					// and value = -72 + 29 = -43. The two bounds may come in either order.
					if (match.Groups[2].Value == "-")
					{ // can be expressed with rectangular distribution
						output_dist.delta = Math.Abs(m2 - m1) / 2;
						output_dist.value = Math.Min(m1, m2) + output_dist.delta;

						output_dist.type = DistributionType.rectangular;
					}
					else if (match.Groups[2].Value == "+-")
					{ // has to be normal
						output_dist.value = m1;
						output_dist.delta = m2;
						output_dist.type = DistributionType.normal;
					}
					else
						throw new Exception("Could not match distribution with string [" + p + "]");
				}
				catch (FormatException)
				{
					// A FormatException from either operand, such as a lone ".", is rethrown with
					// both captured strings and the whole input.
					throw new Exception(String.Format("M1:{0} M2:{1} from \"{2}\"", match.Groups[1].Value, match.Groups[3].Value, p));
				}
			}

			return output_dist;
		}

		/// <summary>
		/// Prints the forms Parse reads, so a rectangular Dist with value 5 and delta 2 becomes
		/// "3-7", which parses back to 5 and 2.
		/// </summary>
		public override string ToString()
		{
			if (delta == 0)
				return value.ToString();
			else
			{
				switch (type)
				{
				case DistributionType.normal:
					return string.Format("{0}+-{1}", value, delta);
				case DistributionType.rectangular:
				default:
					return string.Format("{0}-{1}", value - delta, value + delta);
				}
			}
		}


		public void binary_write(BinaryWriter bw)
		{
			// Order is type, value, delta; binary_read reads them back in this order.
			bw.Write((int)type);
			bw.Write(value);
			bw.Write(delta);
		}

		public void binary_read(BinaryReader br)
		{
			type = (DistributionType)br.ReadInt32();
			value = br.ReadSingle();
			delta = br.ReadSingle();
		}
	}
	public class Particle_Generator_Data : IBinarizable
	{
		public int id;
		public string name;
		public ParticleGeneratorType type;
		public Dist x;
		public Dist y;
		public Dist velocity_modulus;
		public Dist angle_rad;
		public Dist particleOutputRate = new Dist(0.34f, 0);

		/// <summary>
		/// The angle argument is in degrees and is converted to radians here; binary_write and
		/// binary_read keep the stored radians as they are.
		/// </summary>
		public Particle_Generator_Data(ParticleGeneratorType type, Dist delta_x, Dist delta_y, Dist particle_speed, Dist particle_angle_grad, Dist particle_output_rate)
		{
			this.type = type;
			velocity_modulus = particle_speed;
			angle_rad = particle_angle_grad.to_rad();
			x = delta_x;
			y = delta_y;
			particleOutputRate = particle_output_rate;

		}
		public Particle_Generator_Data() { }

		public void binary_write(BinaryWriter bw)
		{
			bw.Write(id);
			bw.Write(name);
			bw.Write((int)type);
			x.binary_write(bw);
			y.binary_write(bw);
			velocity_modulus.binary_write(bw);
			angle_rad.binary_write(bw);
			particleOutputRate.binary_write(bw);
		}

		public void binary_read(BinaryReader br)
		{
			id = br.ReadInt32();
			name = br.ReadString();
			type = (ParticleGeneratorType)br.ReadInt32();
			// Dist is a struct held in fields, so each call fills its field in place.
			x.binary_read(br);
			y.binary_read(br);
			velocity_modulus.binary_read(br);
			angle_rad.binary_read(br);
			particleOutputRate.binary_read(br);
		}

		public override string ToString()
		{
			return name;
		}
	}
	public class Particle_Data : IBinarizable
	{
		/// <summary>
		/// Life of particle in seconds. This many seconds will be from birth to dying.
		/// </summary>
		public Dist _life;
		/// <summary>
		/// Acceleration of particle. Applied for every second of its life.
		/// </summary>
		public Dist[] _acceleration = new Dist[2];
		public Dist _opacity;
		public Dist _opacity_velocity;
		public String filename;
		public int limit_y;
		public int blend;
		public int id;
		public string name;
		public int icon_index = -1;
		public Particle_Data() { }

		/// <summary>
		/// Built from a file name, this leaves icon_index at -1; the overload below takes an icon
		/// index and sets filename to an empty string instead.
		/// </summary>
		public Particle_Data(String filename, Dist _life, Dist[] _acceleration, Dist _opacity, Dist _opacity_velocity, int blend, int limit_y)
		{
			this._life = _life;
			this._acceleration = _acceleration;
			this._opacity = _opacity;
			this._opacity_velocity = _opacity_velocity;
			this.blend = blend;
			this.limit_y = limit_y;
			this.filename = filename;
			this.icon_index = -1;
		}
		public Particle_Data(int icon_index, Dist _life, Dist[] _acceleration, Dist _opacity, Dist _opacity_velocity, int blend, int limit_y)
		{
			this._life = _life;
			this._acceleration = _acceleration;
			this._opacity = _opacity;
			this._opacity_velocity = _opacity_velocity;
			this.blend = blend;
			this.limit_y = limit_y;
			this.filename = "";
			this.icon_index = icon_index;
		}

		/// <summary>
		/// Only _acceleration indexes 0 and 1 are written and read.
		/// </summary>
		public void binary_write(BinaryWriter bw)
		{
			bw.Write(id);
			bw.Write(name);
			_life.binary_write(bw);
			_acceleration[0].binary_write(bw);
			_acceleration[1].binary_write(bw);
			_opacity.binary_write(bw);
			_opacity_velocity.binary_write(bw);
			bw.Write(filename);
			bw.Write(limit_y);
			bw.Write(icon_index);
			bw.Write(blend);
		}
		public void binary_read(BinaryReader br)
		{
			id = br.ReadInt32();
			name = br.ReadString();
			_life.binary_read(br);
			// Reads into the existing array elements, so the array must already have two slots, as
			// the field initializer gives.
			_acceleration[0].binary_read(br);
			_acceleration[1].binary_read(br);
			_opacity.binary_read(br);
			_opacity_velocity.binary_read(br);
			filename = br.ReadString();
			limit_y = br.ReadInt32();
			icon_index = br.ReadInt32();
			blend = br.ReadInt32();
		}
	}
}
