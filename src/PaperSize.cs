/*
 * Holds a paper width and height as decimals that are fixed once constructed; the parameterless
 * constructor leaves both at zero.
 */
namespace tgus2docx
{
	class PaperSize
	{
		private decimal width;
		private decimal height;
		
		public PaperSize()
		{
			Init();
		}
		/// <param name="w"></param>
		/// <param name="h"></param>
		/// <param name="landscape"></param>
		public PaperSize(decimal w, decimal h, bool landscape)
		{
			// 縦横は比較したサイズで決める
			Init();
			SetValue(w, h, landscape);
		}
		public PaperSize(decimal w, decimal h)
		{
			SetValue(w, h, false);
		}
		private void Init()
		{
			// 0
			width = 0.0M;
			height = 0.0M;
		}
		private void SetValue(decimal w, decimal h, bool landscape)
		{
			// In landscape the larger value becomes width, so w=210, h=297 gives width 297 and
			// height 210; otherwise the values stay as passed.
			width = (landscape && h > w ? h : w);
			height = (landscape && w < h ? w : h);
		}
		public decimal Width
		{
			get
			{
				return width;
			}
		}
		public decimal Height
		{
			get
			{
				return height;
			}
		}
	}
}
