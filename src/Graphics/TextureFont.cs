using System;
using System.Drawing;

namespace RocketRacer.Graphics
{
	/// <summary>
	/// Big digits from a texture: 0 to 9 in one row, each Width / 10 wide.
	/// </summary>
	public class TextureFont
	{
		Texture texture;

		public TextureFont(string textureFilename)
		{
			texture = new Texture(textureFilename);
		}

		/// <summary>
		/// Draw the number centred on x, y.
		/// </summary>
		public void WriteBigNumberCentered(int x, int y, int number)
		{
			string digits = number.ToString();
			int digitWidth = texture.Width / 10;
			int digitHeight = texture.Height;
			int startX = x - digits.Length * digitWidth / 2;
			int startY = y - digitHeight / 2;
			for (int i = 0; i < digits.Length; i++)
			{
				int digit = digits[i] - '0';
				texture.RenderOnScreen(
					new Rectangle(startX + i * digitWidth, startY, digitWidth, digitHeight),
					new Rectangle(digit * digitWidth, 0, digitWidth, digitHeight));
			}
		}
	}
}
