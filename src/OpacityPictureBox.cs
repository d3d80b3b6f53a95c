/*
 * Repeats OpacityPanel's painting as a separate control that stores border, dash style and opacity
 * settings. Its OnPaint draws, in order, the siblings beneath it (through
 * OpacityPanel.PaintControlsBelow, off Windows only), a BackColor fill with alpha _opacity, the
 * border, and a stretched BackgroundImage. Its own controlsBelow set keeps its hooks on siblings
 * apart from any panel's.
 */
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WelneRix
{
    /// <summary>
    /// 可定义图像、边框、透明度和渐变背景的PictureBox。
    /// </summary>
    public class OpacityPictureBox : System.Windows.Forms.Control
    {
        private Color _borderColor;
        private int _borderWidth = 1;
        private DashStyle _borderStyle = DashStyle.Solid;
        private int _opacity = 125;
        /// <summary>
        /// Siblings whose Invalidated event already repaints this control;
        /// OpacityPanel.PaintControlsBelow fills this set so that each sibling is hooked only once.
        /// </summary>
        private readonly HashSet<Control> controlsBelow = new HashSet<Control>();
        private System.ComponentModel.IContainer components;
        public OpacityPictureBox()
        {
        }
        /// <summary>
        /// 边框颜色
        /// </summary>
        [Category("Custom"), Description("Border Color")]
        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; }
        }

        /// <summary>
        /// 边框宽度
        /// </summary>
        [Category("Custom"), DefaultValue(1), Description("Border Width")]
        public int BorderWidth
        {
            get { return _borderWidth; }
            set
            {
                // A negative width becomes 0 and turns the border off; the setter does not
                // invalidate, so the change shows at the next repaint.
                if (value < 0)
                    value = 0;
                _borderWidth = value;
            }
        }

        /// <summary>
        /// 边框风格
        /// </summary>
        [Category("Custom"), DefaultValue(DashStyle.Solid), Description("Border Style")]
        public DashStyle BorderStyle
        {
            get
            {
                return _borderStyle;
            }
            set
            {
                _borderStyle = value;
                Invalidate();
            }
        }

        /// <summary>
        /// 背景的透明度. 有效值0-255
        /// </summary>
        [Category("Custom"), DefaultValue(125), Bindable(true), Description("背景的透明度. 有效值0-255")]
        public int Opacity
        {
            get
            {
                return _opacity;
            }
            set
            {
                // Clamps to the alpha range: 256 is stored as 255 and -1 as 0, and at 0 OnPaint
                // draws no fill.
                if (value > 255)
                    value = 255;
                else if (value < 0)
                    value = 0;
                _opacity = value;
                Invalidate();
            }
        }
        /// <summary>
        /// 重绘背景
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
        }

        /// <summary>
        /// 获取或设置创建指定扩展样式的控件所需的信息
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams param = base.CreateParams;
                param.ExStyle |= 0x20;
                return param;
            }
        }

        /// <summary>
        /// 背景转子函数
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // Siblings are drawn first so that the translucent fill below tints them; the border
            // comes next and the image last, over both.
            OpacityPanel.PaintControlsBelow(this, e.Graphics, controlsBelow);
            if (_opacity > 0)
            {
                // With Opacity 125 the fill is BackColor at alpha 125, covering about 49% over
                // whatever PaintControlsBelow drew.
                SolidBrush br = new SolidBrush(Color.FromArgb(_opacity, BackColor));
                e.Graphics.FillRectangle(br, ClientRectangle);
                br.Dispose();
            }

            if (_borderWidth > 0)
            {
                Pen pen = new Pen(_borderColor, _borderWidth);
                pen.DashStyle = _borderStyle;
                // Width - 1 and Height - 1 keep the pen's right and bottom edges on the last pixel
                // inside the control.
                e.Graphics.DrawRectangle(pen, 0, 0,
                    Width - 1, Height - 1);
                pen.Dispose();

            }

            if (BackgroundImage != null)
            {
                e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
                // The source is the whole image in pixels and the destination is the whole
                // control, so the image is stretched to Width by Height whatever its aspect ratio.
                e.Graphics.DrawImage(BackgroundImage, new Rectangle(0, 0, Width, Height),
                    0, 0, BackgroundImage.Width, BackgroundImage.Height, GraphicsUnit.Pixel);
            }
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
         
            this.components = new System.ComponentModel.Container();
        }
      
       
        #endregion
    }
}
