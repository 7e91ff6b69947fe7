/*
 * Borderless popup form that offers a grid of 40 preset color swatches, plus optional Automatic,
 * Transparent and More colors buttons, and reports the choice through whatIsSelected,
 * selectedColor and DialogResult. A caller constructs it with the optional buttons, sets
 * MainWindow, whatIsSelected and selectedColor, and then calls PopulateControl to lay out the
 * controls and size the form before showing it. Clicking a swatch or a button stores the result
 * and closes the form. When shown non-modally, the form also closes itself on losing activation,
 * unless the standard color dialog opened from More colors is up. While that dialog is open, a
 * message hook on MainWindow passes activation of the main window on to the dialog, and the
 * dialog's custom colors persist between sessions as a '|'-separated string under a user key.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using CALSARIX.Draw.Utils;
using CALSARIX.Draw.Utils.Win32Util;

namespace CALSARIX.Draw.Modules.Editor.ClrPicker
{
  /// <summary>
  /// Summary description for ColorPicker.
  /// </summary>
  public class MyColorPicker : Form
  {
    /// <summary>
    /// Each optional button is created only when its flag is set; otherwise its field stays null,
    /// and PopulateControl and Dispose skip it. AutoColor becomes the swatch drawn on the Automatic
    /// button.
    /// </summary>
    public MyColorPicker(bool have_auto_color, bool have_transparent_color, bool have_more_colors,
      System.Drawing.Color AutoColor)
    {
      // The hook is only created here; it is attached to MainWindow later, from the first panel
      // paint, once MainWindow has been set.
      hook = new MyMsgHook(this);

      if (have_auto_color)
      {
        buttonAutoColor = new ColorBtn(this);
        buttonAutoColor.Text = "Automatic";
        toolTip.SetToolTip(buttonAutoColor, "Automatic color");
        buttonAutoColor.Visible = true;
        buttonAutoColor.color = AutoColor;
        buttonAutoColor.FlatStyle = FlatStyle.Flat;
      }

      if (have_transparent_color)
      {
        buttonTransparentColor = new ColorBtn(this);
        buttonTransparentColor.Text = "Transparent";
        toolTip.SetToolTip(buttonTransparentColor, "Transparent color");
        buttonTransparentColor.Visible = true;
        buttonTransparentColor.FlatStyle = FlatStyle.Flat;
      }

      if (have_more_colors)
      {
        buttonMoreColors = new Button();
        buttonMoreColors.Text = "More colors...";
        toolTip.SetToolTip(buttonMoreColors, "More colors");
        buttonMoreColors.Visible = true;
        buttonMoreColors.FlatStyle = FlatStyle.Flat;
      }

      // A 5x5 button placed at (-10,-10) lies outside the client area. PopulateControl makes it
      // the form's CancelButton, so Escape closes the picker with Cancel.
      buttonCancel = new Button();
      buttonCancel.Size = new System.Drawing.Size(5, 5);
      buttonCancel.Location = new System.Drawing.Point(-10, -10);
      buttonCancel.Click += new EventHandler(cancelButton_Click);
      buttonCancel.TabIndex = 0;
      buttonCancel.DialogResult = DialogResult.Cancel;
    }

    /// <summary>
    /// Set this before the form paints, so the hook can attach; it is also the owner of the More
    /// colors dialog. When it is null, no main window is hooked or disabled.
    /// </summary>
    public Control MainWindow
    {
      get { return mainWnd; }
      set { mainWnd = value; }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Each reference is nulled after disposal, so a second Dispose finds nothing left to
      // release; DoneHook detaches the message hook.
      if (disposing)
      {
        mainWnd = null;

        if (toolTip != null)
        {
          toolTip.Dispose();
          toolTip = null;
        }

        if (buttonAutoColor != null)
        {
          buttonAutoColor.Dispose();
          buttonAutoColor = null;
        }

        if (buttonTransparentColor != null)
        {
          buttonTransparentColor.Dispose();
          buttonTransparentColor = null;
        }

        if (buttonMoreColors != null)
        {
          buttonMoreColors.Dispose();
          buttonMoreColors = null;
        }

        if (buttonCancel != null)
        {
          buttonCancel.Dispose();
          buttonCancel = null;
        }

        DoneHook();
      }

      base.Dispose(disposing);
    }

    private Panel preselectedPanel = null;
    private Control mainWnd = null;
    private ToolTip toolTip = new ToolTip();
    /// <summary>
    /// Layout sizes in pixels: 5 rows by 8 columns of 16x16 swatches spaced 3 apart, wide buttons
    /// 22 tall, a 5 pixel margin and 3 extra pixels on each form edge.
    /// </summary>
    private const byte nRows = 5;
    private const byte nColumns = 8;
    private const byte nItemWidth = 16;
    private const byte nItemHeight = 16;
    private const byte nBigBtnHeight = 22;
    private const byte nBorder = 5;
    private const byte nExtraEdgeBorder = 3;
    private const byte nColorCnt = 40;
    private const int nDistanceItems = 3;

    private ColorBtn buttonAutoColor = null;
    private ColorBtn buttonTransparentColor = null;
    private Button buttonMoreColors = null;
    /// <summary>
    /// Index i here matches arrColors[i] and colorName[i]; the 40 slots equal rows times columns.
    /// </summary>
    private Panel[] arrPanels = new Panel[40];

    /// <summary>
    /// Serves as input, naming the swatch to outline when whatIsSelected is Color, and as output
    /// after a swatch click or an OK from the color dialog.
    /// </summary>
    public System.Drawing.Color selectedColor;

    private readonly System.Drawing.Color[] arrColors =
      {
         System.Drawing.Color.FromArgb(0, 0, 0), System.Drawing.Color.FromArgb(153, 51, 0),
         System.Drawing.Color.FromArgb(51, 51, 0), System.Drawing.Color.FromArgb(0, 51, 0),
         System.Drawing.Color.FromArgb(0, 51, 102), System.Drawing.Color.FromArgb(0, 0, 128),
         System.Drawing.Color.FromArgb(51, 51, 153), System.Drawing.Color.FromArgb(51, 51, 51),
         System.Drawing.Color.FromArgb(128, 0, 0), System.Drawing.Color.FromArgb(255, 102, 0),
         System.Drawing.Color.FromArgb(128, 128, 0), System.Drawing.Color.FromArgb(0, 128, 0),
         System.Drawing.Color.FromArgb(0, 128, 128), System.Drawing.Color.FromArgb(0, 0, 255),
         System.Drawing.Color.FromArgb(102, 102, 153), System.Drawing.Color.FromArgb(128, 128, 128),
         System.Drawing.Color.FromArgb(255, 0, 0), System.Drawing.Color.FromArgb(255, 153, 0),
         System.Drawing.Color.FromArgb(153, 204, 0), System.Drawing.Color.FromArgb(51, 153, 102),
         System.Drawing.Color.FromArgb(51, 204, 204), System.Drawing.Color.FromArgb(51, 102, 255),
         System.Drawing.Color.FromArgb(128, 0, 128), System.Drawing.Color.FromArgb(153, 153, 153),
         System.Drawing.Color.FromArgb(255, 0, 255), System.Drawing.Color.FromArgb(255, 204, 0),
         System.Drawing.Color.FromArgb(255, 255, 0), System.Drawing.Color.FromArgb(0, 255, 0),
         System.Drawing.Color.FromArgb(0, 255, 255), System.Drawing.Color.FromArgb(0, 204, 255),
         System.Drawing.Color.FromArgb(153, 51, 102), System.Drawing.Color.FromArgb(192, 192, 192),
         System.Drawing.Color.FromArgb(255, 153, 204), System.Drawing.Color.FromArgb(255, 204, 153),
         System.Drawing.Color.FromArgb(255, 255, 153), System.Drawing.Color.FromArgb(204, 255, 204),
         System.Drawing.Color.FromArgb(204, 255, 255), System.Drawing.Color.FromArgb(153, 204, 255),
         System.Drawing.Color.FromArgb(204, 153, 255), System.Drawing.Color.FromArgb(255, 255, 255)
      };

    /// <summary>
    /// colorName[i] is the tooltip text for arrColors[i]; both arrays hold 40 entries in the same
    /// order.
    /// </summary>
    private string[] colorName =
      {
         "Black", "Brown", "Olive Green", "Dark Green", "Dark Teal", "Dark Blue", "Indigo", "Gray-80%",
         "Dark Red", "Orange", "Dark Yellow", "Green", "Teal", "Blue", "Blue-Gray", "Gray-50%", "Red",
         "Light Orange", "Lime", "Sea Green", "Aqua", "Light Blue", "Violet", "Gray-40%", "Pink", "Gold",
         "Yellow", "Bright Green", "Turquoise", "Sky Blue", "Plum", "Gray-25%", "Rose", "Tan", "Light Yellow",
         "Light Green", "Light Turquoise", "Pale Blue", "Lavender", "White"
      };

    private Button buttonCancel = new Button();

    [DllImport("user32", EntryPoint = "PostMessage")]
    private static extern int PostMessage(
        IntPtr hWnd,
        int Msg,
        IntPtr wParam,
        IntPtr lParam);
    const int WM_ACTIVATE = 0x0006;
    const int WA_INACTIVE = 0;
    const int WM_CLOSE =  0x0010;

    public enum WhatIsSelected { Auto, Transparent, Color, None };
    /// <summary>
    /// Read by PopulateControl to decide which item starts highlighted; after closing it holds the
    /// user's pick, or None after Cancel.
    /// </summary>
    public WhatIsSelected whatIsSelected = WhatIsSelected.None;

    /// <summary>
    /// Iterates by arrColors
    /// </summary>
    /// <returns>
    /// Returns -1 if not found
    /// </returns>
    private int FindSelectedColorIndex()
    {
      // Compares only R, G and B, so alpha is ignored, and returns the first match; for example,
      // selectedColor (255,0,0) gives index 16.
      if (arrColors != null)
      {
        for (int i = 0; i < arrColors.Length; i++)
        {
          if (arrColors[i].R == selectedColor.R
            && arrColors[i].G == selectedColor.G
            && arrColors[i].B == selectedColor.B)
          {
            return i;
          }
        }
      }

      return -1;
    }

    public void PopulateControl(int x, int y)
    {
      PopulateControl(new Point(x, y));
    }

    /// <summary>
    /// Call once per instance, after setting whatIsSelected and selectedColor: each call adds the
    /// controls and subscribes Click again.
    /// </summary>
    public void PopulateControl(Point location)
    {
      // (16+3)*8-3 = 149, which is eight swatches with the gap after the last one removed. This
      // width is shared by every wide button.
      int width = (nItemWidth + nDistanceItems) * nColumns - nDistanceItems;
      int yCoord = nBorder;

      if (buttonAutoColor != null)
      {
        buttonAutoColor.Size = new System.Drawing.Size(width, nBigBtnHeight);
        buttonAutoColor.Location = new System.Drawing.Point(nBorder, yCoord);
        buttonAutoColor.Click += new EventHandler(AutoColorButton_Click);
        buttonAutoColor.isSelected = (whatIsSelected == WhatIsSelected.Auto);
        buttonAutoColor.TabStop = false;
        Controls.Add(buttonAutoColor);
        // Each wide button moves the next row down by 22+3 = 25 pixels; the Automatic button sits
        // at y=5, so the next item starts at 30.
        yCoord += nBigBtnHeight + nDistanceItems;
      }

      if (buttonTransparentColor != null)
      {
        buttonTransparentColor.Size = new System.Drawing.Size(width, nBigBtnHeight);
        buttonTransparentColor.Location = new System.Drawing.Point(nBorder, yCoord);
        buttonTransparentColor.Click += new EventHandler(TransparentColorButton_Click);
        buttonTransparentColor.isSelected = (whatIsSelected == WhatIsSelected.Transparent);
        buttonTransparentColor.color = Color.Transparent;
        buttonTransparentColor.TabStop = false;
        Controls.Add(buttonTransparentColor);
        yCoord += nBigBtnHeight + nDistanceItems;
      }

      PopulatePalette(nBorder, yCoord);
      // Five rows of 19 pixels each advance by 95, so with both top buttons the palette spans y 55
      // to 150.
      yCoord += ((nItemHeight + nDistanceItems) * nRows);

      if (buttonMoreColors != null)
      {
        buttonMoreColors.Size = new System.Drawing.Size(width, nBigBtnHeight);
        buttonMoreColors.Location = new System.Drawing.Point(nBorder, yCoord);
        buttonMoreColors.Click += new EventHandler(moreColorsButton_Click);
        buttonMoreColors.TabStop = false;
        Controls.Add(buttonMoreColors);
        // No gap is added after the last button; the bottom margin is added in the form size
        // below.
        yCoord += (nBigBtnHeight);
      }

      Controls.Add(buttonCancel);

      // With all three buttons yCoord ends at 172, giving a form of 149+10+6 = 165 by 172+5+6 =
      // 183 pixels.
      Size = new System.Drawing.Size(width + 2 * nBorder + 2 * nExtraEdgeBorder, yCoord + nBorder + 2 * nExtraEdgeBorder);
      FormBorderStyle = FormBorderStyle.None;
      MaximizeBox = ControlBox = MinimizeBox = false;
      ShowInTaskbar = false;

      // Position form
      CenterToScreen();
      // Location is assigned after CenterToScreen, so the form ends up at the given point.
      Location = location;

      CancelButton = buttonCancel;
      // Presetting Cancel means any close without a choice, such as Escape or deactivation,
      // reports Cancel.
      DialogResult = DialogResult.Cancel;

      // Only colors found in the palette get an outline; any other selectedColor leaves
      // preselectedPanel null.
      if (whatIsSelected == WhatIsSelected.Color)
      {
        int colIndex = FindSelectedColorIndex();
        if (colIndex >= 0)
        {
          preselectedPanel = arrPanels[colIndex];
        }
      }
    }

    /// <summary>
    /// The five handler delegates are built once and shared by all 40 panels; each handler finds
    /// its panel through sender.
    /// </summary>
    private void PopulatePalette(int cxOrigin, int cyOrigin)
    {
      int xCoord = cxOrigin;
      int yCoord = cyOrigin;

      EventHandler EventMouseEnterPanel = new EventHandler(OnMouseEnterPanel);
      EventHandler EventMouseLeavePanel = new EventHandler(OnMouseLeavePanel);
      MouseEventHandler EventMouseDownPanel = new MouseEventHandler(OnMouseDownPanel);
      MouseEventHandler EventMouseUpPanel = new MouseEventHandler(OnMouseUpPanel);
      PaintEventHandler EventPaintPanel = new PaintEventHandler(OnPanelPaint);

      for (int i = 0; i < arrColors.Length; i++)
      {
        Panel panel = new Panel();
        arrPanels[i] = panel;
        panel.Height = nItemHeight;
        panel.Width = nItemWidth;
        panel.Location = new System.Drawing.Point(xCoord, yCoord);
        toolTip.SetToolTip(panel, colorName[i]);
        Controls.Add(panel);
        // With cxOrigin 5, the columns fall at x = 5, 24, ..., 138. While x is below 19*7 = 133
        // the next column follows; at 138 the row wraps.
        if (xCoord < (nItemWidth + nDistanceItems) * (nColumns - 1))
        {
          xCoord = xCoord + nItemWidth + nDistanceItems;
        }
        else
        {
          // The reset to 5 equals the nBorder origin that PopulateControl passes in.
          xCoord = 5;
          yCoord = yCoord + nItemHeight + nDistanceItems;
        }
        panel.BackColor = arrColors[i];
        panel.MouseEnter += EventMouseEnterPanel;
        panel.MouseLeave += EventMouseLeavePanel;
        panel.MouseDown += EventMouseDownPanel;
        panel.MouseUp += EventMouseUpPanel;
        panel.Paint += EventPaintPanel;
      }
    }

    /// <summary>
    /// The IsHooked check makes repeated panel paints attach the hook only once; nothing happens
    /// until MainWindow is set.
    /// </summary>
    private void InitializeHook()
    {
      if (MainWindow != null && (!hook.IsHooked()))
      {
        hook.HookWindow(MainWindow);
      }
    }

    /// <summary>
    /// Runs from both WM_CLOSE and Dispose; nulling the field makes the second call do nothing.
    /// </summary>
    private void DoneHook()
    {
      if (hook != null)
      {
        hook.Dispose();
        hook = null;
      }
    }

    private enum PanelState { Neutral, MouseOver, Clicked };

    /// <summary>
    /// Draws through CreateGraphics outside the Paint cycle, so hover and press edges appear at
    /// once. MouseOver gives light top and left edges with dark bottom and right edges; Clicked
    /// swaps them.
    /// </summary>
    private void DrawPanel(object sender, PanelState state)
    {
      Panel panel = (Panel)sender;
      Pen penL, penR;

      Graphics gr = panel.CreateGraphics();
      System.Drawing.Rectangle rc = panel.ClientRectangle;
      // For the preselected swatch, the outer box on the form is redrawn before the panel's own
      // edge.
      bool isPreSelected = (panel == preselectedPanel);
      if (isPreSelected)
      {
        DrawPreSelectionBoundBox();
      }

      if (state == PanelState.MouseOver)
      {
        penL = new Pen(SystemColors.ControlLightLight);
        penR = new Pen(SystemColors.ControlDarkDark);
      }
      else if (state == PanelState.Clicked)
      {
        penL = new Pen(SystemColors.ControlDarkDark);
        penR = new Pen(SystemColors.ControlLightLight);
      }
      else
      {
        //erase edges
        if (isPreSelected)
        {
          // In the form's BackColor the panel's 1 pixel edge blends away, leaving only the outer
          // box as the highlight.
          penL = penR = new Pen(this.BackColor);
        }
        else
        {
          penL = penR = new Pen(SystemColors.ControlDark);
        }
      }

      // Right and Bottom lie one past the last pixel, hence the -1 on the far corners.
      Point corner1 = new Point(rc.Left, rc.Top);
      Point corner2 = new Point(rc.Right - 1, rc.Top);
      Point corner3 = new Point(rc.Left, rc.Bottom - 1);
      Point corner4 = new Point(rc.Right - 1, rc.Bottom - 1);

      gr.DrawLine(penL, corner1, corner2);
      gr.DrawLine(penL, corner1, corner3);
      gr.DrawLine(penR, corner2, corner4);
      gr.DrawLine(penR, corner3, corner4);
      gr.Dispose();
    }

    private static int ExtDelta => 1;

    private static Color ExtColor => SystemColors.ControlDarkDark;

    /// <summary>
    /// The box is drawn on the form around the panel. For a 16x16 panel at (5,55) the rectangle
    /// becomes (4,54) sized 17x17, and DrawRectangle covers x 4..21 and y 54..71, one pixel outside
    /// the panel on each side.
    /// </summary>
    private void DrawPreSelectionBoundBox()
    {
      Panel panel = preselectedPanel;
      if (panel != null)
      {
        int dist = MyColorPicker.ExtDelta;
        Rectangle rc = new Rectangle(panel.Location, panel.Size);
        Pen pen = new Pen(MyColorPicker.ExtColor);

        using (Graphics gr = this.CreateGraphics())
        {
          rc.Location = rc.Location - new System.Drawing.Size(dist, dist);
          rc.Size = rc.Size + new System.Drawing.Size(2 * dist - 1, 2 * dist - 1);
          gr.DrawRectangle(pen, rc);
        }
      }
    }

    public CustomColors MyCustomColors
    {
      get => _customColors;
      set => _customColors = value;
    }
    private CustomColors _customColors = new CustomColors();

    /// <summary>
    /// Opens the standard color dialog with the stored custom colors and the current selection,
    /// then closes the picker whether or not a color was chosen.
    /// </summary>
    private void moreColorsButton_Click(object sender, EventArgs e)
    {
      bool wasEnabled = true;
      MyColorPicker.MyColorDialog dlg = new MyColorPicker.MyColorDialog();
      int[] arrCustomColors = RestoreCustomColors();
      if (arrCustomColors != null)
      {
        dlg.CustomColors = arrCustomColors;
      }
      dlg.Color = selectedColor;
      dlg.FullOpen = true;

      // Set before the dialog shows, so WndProc does not close the picker when the dialog takes
      // activation, and so the hook can forward the main window's activation to it.
      CurrentClrDlg = dlg;
      // The picker and the main window are disabled while the dialog runs; the main window's
      // earlier Enabled state is restored afterwards.
      this.Enabled = false;
      if (MainWindow != null)
      {
        wasEnabled = MainWindow.Enabled;
        MainWindow.Enabled = false;
      }

      DialogResult result = dlg.ShowDialog(MainWindow);

      if (result == DialogResult.OK)
      {
        // Custom colors are saved only when the dialog ends with OK.
        SavecustomColors(CurrentClrDlg.CustomColors);
      }
      CurrentClrDlg = null;
      // restore state in modal window
      this.Enabled = true;
      if (MainWindow != null)
      {
        MainWindow.Enabled = wasEnabled;
      }

      // When the dialog is cancelled, DialogResult keeps the Cancel preset from PopulateControl.
      if (result == DialogResult.OK)
      {
        selectedColor = dlg.Color;
        whatIsSelected = WhatIsSelected.Color;
        DialogResult = DialogResult.OK;
      }
      dlg.Dispose();
      Close();
    }

    private MyColorPicker.MyColorDialog CurrentClrDlg = null;

    /// <summary>
    /// HookProc keeps the first hWnd it receives as the dialog's window handle; Hwnd stays zero
    /// until that first call.
    /// </summary>
    private class MyColorDialog : ColorDialog
    {
      private IntPtr m_hwnd = IntPtr.Zero;
      protected internal IntPtr Hwnd { get => m_hwnd; }

      protected override IntPtr HookProc(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam)
      {
        IntPtr res = base.HookProc(hWnd, msg, wparam, lparam);
        if (m_hwnd == IntPtr.Zero)
        {
          m_hwnd = hWnd;
        }
        return res;
      }
    }

    private MyMsgHook hook;

    /// <summary>
    /// Filters messages of the hooked main window for the picker that owns it.
    /// </summary>
    private class MyMsgHook : CMsgHook
    {
      private MyColorPicker m_pPicker;
      internal MyMsgHook(MyColorPicker picker)
      {
        m_pPicker = picker;
      }

      protected override void HookWindowProc(ref Message m)
      {
        // A low word of 1 is WA_ACTIVE. If the main window is activated while the non-modal picker
        // has the color dialog open, the message is sent to the dialog instead, and the method
        // returns without calling base.HookWindowProc.
        if ((m.Msg == WM_ACTIVATE)
          && ((((int)m.WParam) & 0xffff) == 1)
          && (!m_pPicker.Modal) && (m_pPicker.CurrentClrDlg != null))
        {
          Win32.SendMessage(m_pPicker.CurrentClrDlg.Hwnd, WM_ACTIVATE, m.WParam, m.LParam);
          return;
        }
        base.HookWindowProc(ref m);
      }

      /// <summary>
      /// Drops the picker reference on unhook and on dispose, so the hook no longer reaches the
      /// form.
      /// </summary>
      protected override void OnUnhook(object pExtraInfo)
      {
        m_pPicker = null;
      }

      protected override void Dispose(bool disposing)
      {
        if (disposing)
        {
          m_pPicker = null;
        }
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// Button that paints a color swatch next to its text and repaints on mouse enter, leave and
    /// up. The parameterless constructor attaches none of these handlers.
    /// </summary>
    protected class ColorBtn : Button
    {
      public ColorBtn()
      {
      }
      public ColorBtn(MyColorPicker picker_)
      {
        picker = picker_;
        MouseEnter += new EventHandler(OnMouseEnter);
        MouseLeave += new EventHandler(OnMouseLeave);
        MouseUp += new MouseEventHandler(OnMouseUp);
        Paint += new PaintEventHandler(ButtonPaint);
        BackColor = Color.FromKnownColor(KnownColor.Control);
      }
      protected void OnMouseEnter(object sender, EventArgs e)
      {
        Invalidate();
      }
      protected void OnMouseLeave(object sender, EventArgs e)
      {
        Invalidate();
      }
      protected void OnMouseUp(object sender, MouseEventArgs e)
      {
        Invalidate();
      }

      protected void ButtonPaint(object sender, PaintEventArgs e)
      {
        Graphics gr = e.Graphics;
        Rectangle rect = this.ClientRectangle;
        int nLen = 4;
        // For a 22 pixel high button, nLen2 = 22-8-1 = 13, so the swatch is the 13x13 square at
        // (4,4).
        int nLen2 = rect.Height - 2 * nLen - 1;
        Rectangle rectColor = new Rectangle(rect.Left + nLen,
                                            rect.Top + nLen, nLen2,
                                            nLen2);
        // Alpha 0, which covers both Transparent and the Color.Empty default, gives an outlined
        // empty square instead of a fill.
        if (color.A == 0)
        {
          Pen pen = new Pen(SystemColors.ControlDark);
          gr.DrawRectangle(pen, rectColor);
        }
        else
        {
          gr.FillRectangle(new SolidBrush(color), rectColor);
        }

        if (isSelected)
        {
          // extDist is 2, so for the (4,4,13,13) swatch the selection box is drawn at (2,2) sized
          // 17x17, two pixels outside the swatch.
          int extDist = 1 + MyColorPicker.ExtDelta;
          Rectangle rcSel = new Rectangle(rectColor.Location, rectColor.Size);
          Pen penSel = new Pen(MyColorPicker.ExtColor);

          rcSel.Location = rcSel.Location - new System.Drawing.Size(extDist, extDist);
          rcSel.Size = rcSel.Size + new System.Drawing.Size(2 * extDist, 2 * extDist);
          gr.DrawRectangle(penSel, rcSel);
        }
        else
        {
          // When not selected, the swatch gets a ControlDark outline drawn over its edge.
          Pen pen = new Pen(SystemColors.ControlDark);
          gr.DrawRectangle(pen, rectColor);
        }
      }

      protected MyColorPicker picker;
      public bool isSelected = false;
      public Color color = Color.Empty;
    }

    public class CustomColors
    {
      internal int[] _colors = new int[0];

      public CustomColors()
      {
      }
    }

    private const string CustomColorsKey = "ColorChooser.CustomColors";

    #region User32 API Call Overrides
    [DllImport("user32", EntryPoint = "SendMessage")]
    public static extern int SendMessage(
          IntPtr hWnd,    // handle to destination window
          int Msg,        // message
          IntPtr wParam,  // first message parameter
          IntPtr lParam   // second message parameter
          );
    /// <summary>
    /// Turns a stored string such as "255|65280" back into {255, 65280}. A missing or empty value
    /// returns null, so the dialog keeps its own custom colors; int.Parse throws on a part that is
    /// not a number.
    /// </summary>
    private int[] RestoreCustomColors()
    {
      string strData = DrawUtil.GetUserKey(CustomColorsKey);
      if ((strData != null) && (strData != string.Empty))
      {
        string[] strSubData = strData.Split(new char[] { '|' });
        int[] arrCusomColors = new int[strSubData.Length];
        for (int i = 0; i < strSubData.Length; i++)
        {
          arrCusomColors[i] = int.Parse(strSubData[i]);
        }
        return arrCusomColors;
      }
      return null;
    }

    /// <summary>
    /// Joins the values with '|', with no trailing separator; {255, 65280} becomes "255|65280". An
    /// empty array stores an empty string, which RestoreCustomColors reads as null.
    /// </summary>
    private void SavecustomColors(int[] customcolors)
    {
      string strData = string.Empty;
      for (int i = 0; i < customcolors.Length; i++)
      {
        strData += customcolors[i].ToString();
        if (i < (customcolors.Length - 1))
        {
          strData += "|";
        }
      }
      DrawUtil.SetUserKey(CustomColorsKey, strData);
    }

    /// <summary>
    /// DialogResult is set before Close, so the caller sees OK along with Auto.
    /// </summary>
    private void AutoColorButton_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.OK;
      whatIsSelected = WhatIsSelected.Auto;
      Close();
    }

    private void TransparentColorButton_Click(object sender, EventArgs e)
    {
      DialogResult = DialogResult.OK;
      whatIsSelected = WhatIsSelected.Transparent;
      Close();
    }

    /// <summary>
    /// DialogResult stays Cancel here, from the preset and the button's own DialogResult.
    /// </summary>
    private void cancelButton_Click(object sender, EventArgs e)
    {
      whatIsSelected = WhatIsSelected.None;
      Close();
    }

    private void OnMouseEnterPanel(object sender, EventArgs e)
    {
      DrawPanel(sender, PanelState.MouseOver);
    }

    private void OnMouseLeavePanel(object sender, EventArgs e)
    {
      DrawPanel(sender, PanelState.Neutral);
    }

    private void OnMouseDownPanel(object sender, MouseEventArgs e)
    {
      DrawPanel(sender, PanelState.Clicked);
    }

    /// <summary>
    /// The color is read from the released panel's BackColor, not looked up in arrColors.
    /// </summary>
    private void OnMouseUpPanel(object sender, MouseEventArgs e)
    {
      selectedColor = ((Panel)sender).BackColor;
      whatIsSelected = WhatIsSelected.Color;
      DialogResult = DialogResult.OK;
      Close();
    }

    /// <summary>
    /// Panels first paint only once the form is visible, so this is where the hook attaches to
    /// MainWindow.
    /// </summary>
    private void OnPanelPaint(object sender, PaintEventArgs e)
    {
      DrawPanel(sender, MyColorPicker.PanelState.Neutral);
      InitializeHook();
    }
    #endregion

    /// <summary>
    /// Makes the non-modal picker close like a dropdown when it loses activation, except while the
    /// More colors dialog is open.
    /// </summary>
    protected override void WndProc(ref System.Windows.Forms.Message m)
    {
      if (m.Msg == WM_ACTIVATE)
      {
        if ((m.WParam.ToInt32() & 0xffff) == WA_INACTIVE)
        {
          if (!Modal)
          {
            if (this.CurrentClrDlg == null)
            {
              // PostMessage queues WM_CLOSE, so the close runs after the current activation
              // message has finished rather than inside it.
              PostMessage(this.Handle, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
            }
          }
        }
      }
      else if (m.Msg == WM_CLOSE)
      {
        // The hook is removed on close; base.WndProc below still handles WM_CLOSE.
        DoneHook();
      }
      base.WndProc(ref m);
    }
  }
}
