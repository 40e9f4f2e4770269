/*
 * Turns a signed brightness into a mask over the map image. The sign picks the colour (white or
 * black) and the size sets the opacity.
 */
using System.Windows.Media;

namespace Garlatix.MeshMonitor
{
	/// <summary>
	/// マスク設定の情報
	/// </summary>
	public class MaskSetting
	{
		/// <summary>
		/// False:駆動させないとき
		/// </summary>
		public bool UseMask { get; private set; }

		/// <summary>
		/// マスク画像の描画迷度
		///  -100 ～ 100
		///  100:完全に白色が掛かる
		///  -100:完全に黒色が掛かる
		///  0:画像の描画そのまま
		/// </summary>
		public int Brightness { get; private set; }

		public MaskSetting(bool useMask, int brightness)
		{
			this.UseMask = useMask;
			this.Brightness = brightness;
		}

		/// <summary>
		/// マスクの描画色を決める
		/// </summary>
		public SolidColorBrush GetMaskColor()
		{
			// Zero counts as white, but its opacity is 0, so the image shows unchanged.
			if (this.Brightness >= 0)
			{
				return new SolidColorBrush(Colors.White);
			}
			else
			{
				return new SolidColorBrush(Colors.Black);
			}
		}

		/// <summary>
		/// マスクの濃さを決める
		/// </summary>
		public double GetMaskOpacity()
		{
			// Absolute value over 100. For example, -40 gives black at 0.4 and 100 gives white at
			// 1.0.
			var absoluteBrightness = this.Brightness < 0 ? this.Brightness * -1 : this.Brightness;
			return absoluteBrightness / 100D;
		}
	}
}
