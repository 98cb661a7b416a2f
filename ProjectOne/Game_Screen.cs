using System;
using System.Collections.Generic;
using System.Linq;
using RPG;

namespace ProjectOne
{
	/// <summary>
	/// Holds the screen effects: brightness fades, tone, flash, shake, weather and a list of
	/// pictures. The start_ methods and weather set a target and a duration counted in update
	/// calls. Each update call then moves every effect one step toward its target.
	/// </summary>
	public class Game_Screen : IBinarizable
    {
		public byte brightness;
		public RPG.MyTone tone;
		public RPG.MyColor flash_color;
		public float shake;
		public List<Game_Picture> pictures;
		public int weather_type;
		public double weather_max;
		int weather_type_target;
		double weather_max_target;
		int weather_duration;
		int fadeout_duration;
		int fadein_duration;
		RPG.MyTone tone_target;
		int tone_duration;
		int flash_duration;
		int shake_power;
		int shake_speed;
		int shake_duration;
		/// <summary>
		/// Starts at 1 so a shake first moves in the positive direction; update_shake flips it
		/// between 1 and -1 at the ±2×shake_power bounds.
		/// </summary>
		int shake_direction = 1;

		public Game_Screen()
        {
			clear();
        }

		/// <summary>
		/// Fields are read in the same order binary_write writes them; the picture list is a count
		/// followed, for each entry, by a flag telling whether a picture or a null follows.
		/// </summary>
		public void binary_read(System.IO.BinaryReader br)
		{
			brightness = br.ReadByte();
			tone = new RPG.MyTone(br);
			flash_color = new RPG.MyColor(br);
			shake = br.ReadSingle();
			int n = br.ReadInt32();
			pictures = new List<Game_Picture>(n);
			for (int i = 0; i < n; i++)
			{
				if (br.ReadBoolean())
				{
					Game_Picture p = new Game_Picture();
					p.binary_read(br);
					pictures.Add(p);
				}
				else
				{
					pictures.Add(null);
				}
			}
			
			// ピクチャが20個を超える場合は先頭から削除して20個にする
			while (this.pictures.Count > 20)
			{
				this.pictures.RemoveAt(0);
			}
			
			weather_type = br.ReadInt32();
			weather_max = br.ReadDouble();
			weather_type_target = br.ReadInt32();
			weather_max_target = br.ReadDouble();
			weather_duration = br.ReadInt32();
			fadeout_duration = br.ReadInt32();
			fadein_duration = br.ReadInt32();
			tone_target = new RPG.MyTone(br);
			tone_duration = br.ReadInt32();
			flash_duration = br.ReadInt32();
			shake_power = br.ReadInt32();
			shake_speed = br.ReadInt32();
			shake_duration = br.ReadInt32();
			shake_direction = br.ReadInt32();
			// Clamped here rather than when shake is read, because shake_power comes later in the
			// stream; e.g. power 5 and a stored shake of 13 gives 10.
			shake = Math.Max(-shake_power * 2, Math.Min(shake_power * 2, shake));
			
		}
        public void clear()
        {
			brightness = 255;
			fadeout_duration = 0;
			fadein_duration = 0;
			tone = new RPG.MyTone(0.0f, 0.0f, 0.0f, 0.0f);
			tone_target = new RPG.MyTone(0.0f, 0.0f, 0.0f, 0.0f);
			tone_duration = 0;
			flash_color = new RPG.MyColor(0.0f, 0.0f, 0.0f, 0.0f);
			flash_duration = 0;
			shake_power = 0;
			shake_speed = 0;
			shake_duration = 0;
			shake_direction = 1;
			shake = 0;
			pictures = new List<Game_Picture>();
			// Creates the 20 picture slots, passing each its index.
			for (int i = 0; i < 20; i++)
			{
				pictures.Add(new Game_Picture(i));
			}
			weather_type = 0;
			weather_max = 0.0;
			weather_type_target = 0;
			weather_max_target = 0.0;
			weather_duration = 0;
		}

		/// <summary>
		/// A duration of 0 applies the tone at once; otherwise update_tone blends toward it over
		/// that many updates.
		/// </summary>
		public void start_tone_change(RPG.MyTone tone, int duration)
        {
			tone_target = tone;
			tone_duration = duration;
			if (tone_duration == 0)
			{
				this.tone = tone_target;
			}
		}

		public void start_flash(RPG.MyColor color, int duration)
        {
			flash_color = color;
			flash_duration = duration;
		}

		public void start_shake(int power, int speed, int duration)
        {
			// The amplitude is kept non-negative, while the rumble call receives the signed power
			// scaled by a tenth.
			shake_power = Math.Abs(power);
			shake_speed = speed;
			shake_duration = duration;
			Globals.Input.set_rumble(power / 10f, duration);
		}

		public void weather(int type, int power, int duration)
		{
			weather_type_target = type;
			// A non-zero type switches immediately, while type 0 leaves the current type showing
			// until update_weather has faded weather_max down to 0.
			if (weather_type_target != 0)
			{
				weather_type = weather_type_target;
			}
			if (weather_type_target == 0)
			{
				weather_max_target = 0.0;
			}
			else
			{
				// Power maps to a maximum of (power + 1) × 4, so power 9 gives 40.
				weather_max_target = (power + 1) * 4;
			}
			weather_duration = duration;
			if (weather_duration == 0)
			{
				weather_type = weather_type_target;
				weather_max = weather_max_target;
			}
		}

		/// <summary>
		/// Each effect advances one step per call, in this order.
		/// </summary>
		public void update()
		{
			update_fadeout();
			update_fadein();
			update_tone();
			update_flash();
			update_shake();
			update_weather();
			update_pictures();
		}

		public void update_fadeout()
		{
			if (fadeout_duration >= 1)
			{
				double d = fadeout_duration;
				// Scaling by (d-1)/d each step gives a linear fade that reaches exactly 0 on the
				// last step: 255 over 3 steps goes 170, 85, 0.
				brightness = (byte)(brightness * (d - 1) / d);
				fadeout_duration -= 1;
			}
		}

		public void update_fadein()
		{
			if (fadein_duration >= 1)
			{
				double d = fadein_duration;
				// Mirrors the fadeout but lands on 255 when d is 1: from 0 over 3 steps it goes
				// 85, 170, 255.
				brightness = (byte)((brightness * (d - 1) + 255) / d);
				fadein_duration -= 1;
			}
		}

		public void update_tone()
		{
			if (tone_duration >= 1)
			{
				// Weighted average with the target; the final step, with d = 1, sets each
				// component to the target exactly.
				int d = tone_duration;
				tone.red = (tone.red * (d - 1) + tone_target.red) / d;
				tone.green = (tone.green * (d - 1) + tone_target.green) / d;
				tone.blue = (tone.blue * (d - 1) + tone_target.blue) / d;
				tone.gray = (tone.gray * (d - 1) + tone_target.gray) / d;
				tone_duration -= 1;
			}
		}

		public void update_flash()
		{
			if (flash_duration >= 1)
			{
				double d = flash_duration;
				// The flash alpha drops linearly and is 0 after the last step.
				flash_color.alpha = (float)(flash_color.alpha * (d - 1) / d);
				flash_duration -= 1;
			}
		}

		// 設定値の Power となるまで大きくして shake_direction で方向を切り替え、
		// Power の絶対値が Speed * ( Power * 2 ) / 20 となるまで小さくして -1 倍にする
		public void update_shake()
		{
			// Keeps running after shake_duration reaches 0 while shake is non-zero, so the offset
			// settles back to center.
			if (shake_duration >= 1 || shake != 0)
			{
				// Step per call; power 5 and speed 4 give 2, so shake runs 0, 2, … 12, then the
				// direction flips because 12 exceeds 10.
				double d = shake_power * shake_speed * shake_direction / 10.0;
				// On the last frame or after it, a step that would cross zero snaps shake to 0,
				// which ends the effect because both conditions above then fail.
				if (shake_duration <= 1 && shake * (shake + d) < 0)
				{
					shake = 0;
				}
				else
				{
					shake += (float)d;
				}
				if (shake > shake_power * 2)
				{
					shake_direction = -1;
				}
				if (shake < -shake_power * 2)
				{
					shake_direction = 1;
				}
				if (shake_duration >= 1)
				{
					shake_duration -= 1;
				}
			}
		}

		public void update_weather()
		{
			if (weather_duration >= 1)
			{
				int d = weather_duration;
				// Same weighted step as update_tone; the target type is applied only once the fade
				// ends.
				weather_max = (weather_max * (d - 1) + weather_max_target) / d;
				weather_duration -= 1;
				if (weather_duration == 0)
				{
					weather_type = weather_type_target;
				}
			}
		}

		public void update_pictures()
		{
			foreach (Game_Picture picture in pictures)
			{
				picture.update();
			}
		}

		/// <summary>
		/// Must stay in step with binary_read, which expects the same fields in the same order.
		/// </summary>
		public void binary_write(System.IO.BinaryWriter bw)
		{
			bw.Write(brightness);
			tone.binary_write(bw);
			flash_color.binary_write(bw);
			bw.Write(shake);
			this.pictures.binary_write(bw);
			bw.Write(weather_type);
			bw.Write(weather_max);
			bw.Write(weather_type_target);
			bw.Write(weather_max_target);
			bw.Write(weather_duration);
			bw.Write(fadeout_duration);
			bw.Write(fadein_duration);
			tone_target.binary_write(bw);
			bw.Write(tone_duration);
			bw.Write(flash_duration);
			bw.Write(shake_power);
			bw.Write(shake_speed);
			bw.Write(shake_duration);
			bw.Write(shake_direction);
		}
	}
}
