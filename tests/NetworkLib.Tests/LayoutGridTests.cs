using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NetworkLib;
using Xunit;

namespace NetworkLib.Tests
{
    public class LayoutGridTests
    {
        /// <summary>
        /// Exposes the protected handlers so the tests can drive the grid without a message loop.
        /// </summary>
        private sealed class TestGrid : MessageLayoutGrid
        {
            public void Press(int cell) => OnMouseDown(At(this, cell));

            public void Drag(int cell) => OnMouseMove(At(this, cell));

            public void Release(int cell) => OnMouseUp(At(this, cell));

            public void KeyRelease(Keys key) => OnKeyUp(new KeyEventArgs(key));
        }

        /// <summary>
        /// A context with no container and no services; OnComponentChanging gives true, so the edit
        /// goes ahead.
        /// </summary>
        private sealed class Context : ITypeDescriptorContext
        {
            public Context(object instance, PropertyDescriptor property)
            {
                Instance = instance;
                PropertyDescriptor = property;
            }

            public IContainer Container => null;

            public object Instance { get; }

            public PropertyDescriptor PropertyDescriptor { get; }

            public object GetService(Type serviceType) => null;

            public void OnComponentChanged()
            {
            }

            public bool OnComponentChanging() => true;
        }

        // Cells are counted from the left of each row, as Section.Start counts them.
        private static MouseEventArgs At(Control grid, int cell)
        {
            // The grid has 8 by 8 cells, 50 pixels each at 400 by 400, and the point is the cell's
            // centre: cell 17 gives x 75, y 125.
            int width = grid.Width / 8;
            int height = grid.Height / 8;
            return new MouseEventArgs(MouseButtons.Left, 1, cell % 8 * width + width / 2, cell / 8 * height + height / 2, 0);
        }

        [Fact]
        public void GridAddsDrawsMovesAndDeletesSections()
        {
            using (Form form = new Form())
            using (TestGrid grid = new TestGrid { AllowAdd = true, Size = new Size(400, 400) })
            {
                form.Controls.Add(grid);
                grid.Press(4);
                grid.Release(7);
                Section first = Assert.Single(grid.Sections);
                Assert.Equal(4, first.Start);
                Assert.Equal(4, first.Length);

                grid.Press(17);
                grid.Release(18);
                Section second = grid.Sections[1];
                // A newly added section becomes the selected one.
                Assert.Same(second, grid.SelectedSection);
                Assert.Equal(2, second.Length);

                using (Bitmap bitmap = new Bitmap(400, 400))
                {
                    grid.DrawToBitmap(bitmap, new Rectangle(0, 0, 400, 400));
                    // The first section keeps its list colour; the selected one is drawn red.
                    Assert.Equal(Color.AliceBlue.ToArgb(), bitmap.GetPixel(5 * 50 + 25, 25).ToArgb());
                    Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(50 + 25, 2 * 50 + 25).ToArgb());
                    Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(25, 25).ToArgb());
                }

                // A press on the first section's start cell followed by a drag moves it 8 cells,
                // one row down, keeps its length and adds nothing.
                grid.Press(4);
                grid.Drag(12);
                grid.Release(12);
                Assert.Equal(12, first.Start);
                Assert.Equal(4, first.Length);
                Assert.Equal(2, grid.Sections.Count);

                // The press on cell 4 selected the first section, so Delete removes it and the
                // second remains.
                grid.KeyRelease(Keys.Delete);
                Assert.Same(second, Assert.Single(grid.Sections));
            }
        }

        [Fact]
        public void PressInsideASectionSelectsItWithoutMovingIt()
        {
            using (TestGrid grid = new TestGrid { AllowAdd = true, Size = new Size(400, 400) })
            {
                grid.Press(4);
                grid.Release(7);
                Section section = grid.Sections[0];
                // Cell 6 is inside the section but not its start, so the drag only selects it.
                grid.Press(6);
                grid.Drag(20);
                grid.Release(20);
                Assert.Equal(4, section.Start);
                Assert.Same(section, Assert.Single(grid.Sections));
            }
        }

        [Fact]
        public void BackwardDragAndDragPastTheEdgeStayOnTheGrid()
        {
            using (TestGrid grid = new TestGrid { AllowAdd = true, Size = new Size(400, 400) })
            {
                // A backward drag gives the same section as a forward one.
                grid.Press(7);
                grid.Release(4);
                Section section = Assert.Single(grid.Sections);
                Assert.Equal(4, section.Start);
                Assert.Equal(4, section.Length);

                // Cell 79 lies below the grid's bottom edge, under its last column.
                grid.Press(4);
                grid.Drag(79);
                // The move is clamped so the section's last cell is 63, the grid's last.
                Assert.Equal(60, section.Start);
            }
        }

        [Fact]
        public void GridAddsNothingWithoutAllowAdd()
        {
            // AllowAdd is off by default.
            using (TestGrid grid = new TestGrid { Size = new Size(400, 400) })
            {
                grid.Press(4);
                grid.Release(7);
                Assert.Empty(grid.Sections);
            }
        }

        /// <summary>
        /// EditValue shows the dialog modally and blocks; the Idle handler runs inside that modal
        /// loop, unhooks itself so it acts once, then plays the user.
        /// </summary>
        private static object EditInDialog(UITypeEditor editor, ITypeDescriptorContext context, object value, Action<MessageGrid> user)
        {
            EventHandler idle = null;
            idle = (sender, e) =>
            {
                MessageGrid dialog = Application.OpenForms.OfType<MessageGrid>().FirstOrDefault();
                // Idle can fire before the dialog is open; the handler then waits for the next
                // Idle.
                if (dialog == null)
                    return;
                Application.Idle -= idle;
                user(dialog);
            };
            Application.Idle += idle;
            return editor.EditValue(context, null, value);
        }

        private static void DragOverBits3To0(MessageGrid dialog)
        {
            MessageLayoutGrid grid = dialog.Controls.OfType<MessageLayoutGrid>().Single();
            // The dialog's grid is not a TestGrid, so its protected handlers are reached by
            // reflection.
            Raise(grid, "OnMouseDown", At(grid, 4));
            Raise(grid, "OnMouseUp", At(grid, 7));
        }

        private static void Raise(Control control, string method, EventArgs args)
        {
            // Invoke on the virtual Control method still runs the grid's own override.
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { args });
        }

        [Fact]
        public void OffsetEditorTakesStartBitAndLengthFromTheGrid()
        {
            BusDataElement signal = new BusDataElement { StartBit = 20, Length = 8 };
            PropertyDescriptor startBit = TypeDescriptor.GetProperties(signal)["StartBit"];
            UITypeEditor editor = (UITypeEditor)startBit.GetEditor(typeof(UITypeEditor));
            Context context = new Context(signal, startBit);
            Assert.IsType<SignalOffsetEditor>(editor);
            Assert.Equal(UITypeEditorEditStyle.Modal, editor.GetEditStyle(context));

            object cancelled = EditInDialog(editor, context, 20, dialog =>
            {
                DragOverBits3To0(dialog);
                dialog.CancelButton.PerformClick();
            });
            // Cancel gives back the value passed in and leaves the signal as it was.
            Assert.Equal(20, cancelled);
            Assert.Equal(20, signal.StartBit);
            Assert.Equal(8, signal.Length);

            object chosen = EditInDialog(editor, context, 20, dialog =>
            {
                DragOverBits3To0(dialog);
                dialog.AcceptButton.PerformClick();
            });
            // OK gives StartBit 0 from the dialog, and the signal takes Length 4 too.
            Assert.Equal(0, chosen);
            Assert.Equal(0, signal.StartBit);
            Assert.Equal(4, signal.Length);
        }
    }
}
