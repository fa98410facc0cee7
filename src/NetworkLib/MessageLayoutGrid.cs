/*
 * Shows an eight by eight grid of 64 cells where named sections, each a run of Length cells from
 * Start, are painted as colored blocks, and lets the user edit them with the mouse and keyboard. A
 * press picks a cell and the section covering it, and a press on a section's first cell starts a
 * drag that moves its Start as the pointer moves. When the press hit no section and AllowAdd is
 * set, the release adds a new section spanning the pressed and released cells. Delete removes the
 * selected section, and each change ends in Refresh, so Paint redraws the whole grid from the
 * sections list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NetworkLib
{
    /// <summary>
    /// LicenseManager.Validate in the static constructor consults the provider named here.
    /// </summary>
    [LicenseProvider(typeof(LicenseTypes.CodecLicenseProvider))]
public class MessageLayoutGrid : UserControl
    {
        /// <summary>
        /// Cells are numbered 0 to 63 row by row, eight per row, so cell n lies in row n / 8 and
        /// column n % 8; cell 19, for example, is row 2, column 3.
        /// </summary>
        private List<Section> sections = new List<Section>();
        private bool allowAdd;
        /// <summary>
        /// Set by a press on a section's first cell and cleared on release; MouseMove moves the
        /// section only while it is set.
        /// </summary>
        private bool draging = false;
        private Section selectedSection;
        /// <summary>
        /// Row and column of the last press, kept so MouseUp can use them as one end of a new
        /// section.
        /// </summary>
        private int selectedRow;
        private int selectedColumn;
        /// <summary>
        /// Sixteen fill colors, chosen by a section's position in the list.
        /// </summary>
        private List<Color> colors = new List<Color>();
        private IContainer components = null;

        /// <summary>
        /// The getter returns the live list, so changes made through it show only at the next
        /// repaint, while the setter repaints at once.
        /// </summary>
        public List<Section> Sections
        {
            get
            {
                return sections;
            }

            set
            {
                sections = value;
                Refresh();
            }
        }

        public bool AllowAdd
        {
            get
            {
                return allowAdd;
            }

            set
            {
                allowAdd = value;
            }
        }

        /// <summary>
        /// Setting this does not repaint.
        /// </summary>
        public Section SelectedSection
        {
            get
            {
                return selectedSection;
            }

            set
            {
                selectedSection = value;
            }
        }

        static MessageLayoutGrid()
        {
            // Runs once before the type is first used; if the license is refused, Validate throws
            // and no grid can be created.
            LicenseManager.Validate(typeof(MessageLayoutGrid));
        }

        public MessageLayoutGrid()
        {
            InitializeComponent();

            this.colors.Add(Color.AliceBlue);
            this.colors.Add(Color.Aqua);
            this.colors.Add(Color.Sienna);
            this.colors.Add(Color.Maroon);
            this.colors.Add(Color.Beige);
            this.colors.Add(Color.Pink);
            this.colors.Add(Color.RoyalBlue);
            this.colors.Add(Color.SandyBrown);
            this.colors.Add(Color.Salmon);
            this.colors.Add(Color.Thistle);
            this.colors.Add(Color.SteelBlue);
            this.colors.Add(Color.SlateGray);
            this.colors.Add(Color.SeaGreen);
            this.colors.Add(Color.PowderBlue);
            this.colors.Add(Color.Peru);
            this.colors.Add(Color.MediumOrchid);
        }

        private void MessageLayoutGrid_Paint(object sender, PaintEventArgs e)
        {
            // Cell size comes from integer division, so with a Width of 100 cells are 12 pixels
            // wide and a 4 pixel strip at the right lies outside the grid.
            int width = Width / 8;
            int height = Height / 8;

            int row = 0;
            int column = 0;
            int colorIndex = 0;

            foreach (Section section in sections)
            {
                int start = section.Start;

                while (start < section.Start + section.Length)
                {
                    row = start / 8;
                    column = start % 8;

                    if (SelectedSection == section)
                    {
                        e.Graphics.FillRectangle(Brushes.Red, column * width, row * height, width, height);
                    }
                    else
                    {
                        // The 17th section wraps to index 0 and gets the first color again, and
                        // removing a section shifts the colors of those after it.
                        using (SolidBrush brush = new SolidBrush(colors[colorIndex % colors.Count]))
                        {
                            e.Graphics.FillRectangle(brush, column * width, row * height, width, height);
                        }
                    }

                    start++;
                }

                colorIndex++;

                int nRow = section.Start / 8;
                int nColumn = section.Start % 8;

                int x = nColumn * width;
                int y = nRow * height;

                // The name is drawn in the section's first cell, clipped to that one cell.
                e.Graphics.DrawString(section.Name, this.Font, Brushes.Black, new RectangleF(x + 2, y + 2, width, height));
            }

            // Nine lines each way bound the eight rows and eight columns.
            for (int j = 0; j < 9; j++)
            {
                e.Graphics.DrawLine(Pens.Black, 0, height * j, width * 8, height * j);
            }

            for (int j = 0; j < 9; j++)
            {
                e.Graphics.DrawLine(Pens.Black, width * j, 0, width * j, height * 8);
            }

            for (int i = 0; i < 8; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    // Labels count down across a row: row 0 reads 7 to 0 from left to right and
                    // row 1 reads 15 to 8, each placed 15 pixels in from its cell's lower right
                    // corner.
                    e.Graphics.DrawString((i * 8 + 7 - j).ToString(), this.Font, Brushes.Gray, new PointF((width * (j + 1)) - 15, (height * (i + 1)) - 15));
                }
            }
        }

        private void MessageLayoutGrid_MouseDown(object sender, MouseEventArgs e)
        {
            int width = Width / 8;
            int height = Height / 8;

            // A press in the strip left over at the right or bottom counts as the last cell.
            selectedRow = Math.Min(e.Y / height, 7);
            selectedColumn = Math.Min(e.X / width, 7);

            selectedSection = null;
            draging = false;

            // The loop does not stop at a hit, so where sections overlap, the last one in the list
            // covering the cell is selected.
            foreach (Section section in sections)
            {
                int start = section.Start;

                while (start < section.Start + section.Length)
                {
                    if (selectedRow == start / 8 &&
                        selectedColumn == start % 8)
                    {
                        selectedSection = section;

                        if (start == section.Start)
                        {
                            draging = true;
                        }
                    }

                    start++;
                }
            }

            Refresh();
        }

        private void MessageLayoutGrid_SizeChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        private void MessageLayoutGrid_MouseUp(object sender, MouseEventArgs e)
        {
            draging = false;

            // A release after a press on a section only repaints, and the new section starts from
            // the cell stored by MouseDown, so a press must come first.
            if (selectedSection == null && AllowAdd)
            {
                int width = Width / 8;
                int height = Height / 8;

                // A release past the edge counts as the nearest cell.
                int nRow = Math.Max(0, Math.Min(e.Y / height, 7));
                int nColumn = Math.Max(0, Math.Min(e.X / width, 7));

                Section section = new Section();
                section.Start = Math.Min(nRow * 8 + nColumn, selectedRow * 8 + selectedColumn);
                // Both end cells count, in either direction: from cell 3 to cell 6, or from 6 back
                // to 3, |6 - 3| + 1 = 4, and Start is the earlier cell.
                section.Length = Math.Abs((nRow * 8 + nColumn) - (selectedRow * 8 + selectedColumn)) + 1;
                sections.Add(section);
                selectedSection = section;
            }

            Refresh();
        }

        private void MessageLayoutGrid_MouseMove(object sender, MouseEventArgs e)
        {
            if (!draging || selectedSection == null)
            {
                return;
            }

            int width = Width / 8;
            int height = Height / 8;

            int nRow = Math.Max(0, Math.Min(e.Y / height, 7));
            int nColumn = Math.Max(0, Math.Min(e.X / width, 7));

            // With Length 3 and the pointer on cell 63, pos becomes min(63, 61) = 61, so the
            // section covers cells 61 to 63.
            int pos = Math.Min((nRow * 8) + nColumn, 64 - selectedSection.Length);

            // Moves within the same cell cause no repaint.
            if (pos == selectedSection.Start)
            {
                return;
            }

            // Only Start changes, so Length is kept while moving. A point past the edge counts as
            // the nearest cell, and Start stops where the section's last cell is the grid's last,
            // so Start + Length stays within the 64 cells; nothing stops overlap with other sections.
            selectedSection.Start = pos;

            Refresh();
        }

        private void MessageLayoutGrid_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // Key events arrive only while the grid has focus, and the section is removed from
                // the list by reference.
                if (selectedSection != null)
                {
                    sections.Remove(selectedSection);
                    Refresh();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Double buffering lets the repeated Refresh calls during a drag redraw without flicker.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.DoubleBuffered = true;
            this.Name = "MessageLayoutGrid";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.MessageLayoutGrid_Paint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MessageLayoutGrid_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MessageLayoutGrid_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MessageLayoutGrid_MouseUp);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MessageLayoutGrid_KeyUp);
            this.SizeChanged += new System.EventHandler(this.MessageLayoutGrid_SizeChanged);

            this.ResumeLayout(false);
        }
    }
}
