/*
 * Config record declared as a Color array under the name "Color". Each row pairs a type number
 * with integer red, green and blue components, each a plain get/set over a private field.
 */
using SolriVio.Base;

namespace SolriVio.Client.Config
{
	[ConfigClass("Color", typeof(Color[]))]
	public class Color
	{
		// 种类
		public int Type
		{
			get { return type; }
			set { type = value; }
		}
		
		// 红
		public int Red
		{
			get { return red; }
			set { red = value; }
		}
		
		// 绿
		public int Green
		{
			get { return green; }
			set { green = value; }
		}
		
		// 蓝
		public int Blue
		{
			get { return blue; }
			set { blue = value; }
		}
		private int type;
		private int red;
		private int green;
		private int blue;
	}
}
