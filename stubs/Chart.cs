/*
 * Stand-in for the chart ActiveX control (a Windows COM server that can't be had here). It keeps a
 * flow of cells and moulds, draws it in its own window inside the AxChart that hosts it, and fires
 * the control's events to the sink that the hosting advised.
 */
namespace CHARTLib
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml.Linq;

    public class Cell
    {
        public Rectangle Bounds;
        public string Id { get; internal set; }
        public enumElementType Type { get; internal set; }
        public bool Enabled { get; set; }
        public Size Size { get { return Bounds.Size; } set { Bounds.Size = value; } }

        internal Cell Copy() { return (Cell)MemberwiseClone(); }
    }

    public class Background
    {
        public Color Color { get; set; }
    }

    public class Chart : Control, _DChart
    {
        static readonly Dictionary<string, ImageFormat> Formats = new Dictionary<string, ImageFormat>
        {
            { ".png", ImageFormat.Png }, { ".bmp", ImageFormat.Bmp }, { ".jpg", ImageFormat.Jpeg }
        };

        public readonly List<Cell> Cells = new List<Cell>();
        public _DChartEvents Sink;
        List<string[]> moulds = new List<string[]>();
        Cell selected;
        Color back = Color.White;
        bool changed, loaded, enabled = true;

        public enumRunningMode Mode { get; set; }
        public string LangID { get; set; }

        bool Editable { get { return enabled && Mode == enumRunningMode.Design; } }

        Cell Find(object id)
        {
            string text = Convert.ToString(id);
            return Cells.Find(c => c.Id == text);
        }

        void Changed()
        {
            changed = true;
            Invalidate();
        }

        /// <summary>
        /// The sink may replace the id; the cell keeps the one that comes back.
        /// </summary>
        void Fire(Cell c, bool call)
        {
            if (Sink == null) return;
            string id = c.Id;
            if (call) Sink.Call(ref id, c.Type);
            else Sink.SelectItemChanged(ref id, c.Type);
            c.Id = id;
        }

        void Select(Cell c)
        {
            selected = c;
            Fire(c, false);
            Invalidate();
        }

        public bool NewCell(enumElementType nType)
        {
            if (!Editable) return false;
            int n = Cells.Count;
            while (Find("C" + n) != null) n++;
            Rectangle r = new Rectangle(10, 10, 80, 40);
            while (Cells.Exists(c => c.Bounds.IntersectsWith(r)))
                r.Location = r.Right + 100 > 500 ? new Point(10, r.Y + 60) : new Point(r.X + 100, r.Y);
            Cell cell = new Cell { Id = "C" + n, Type = nType, Bounds = r, Enabled = true };
            Cells.Add(cell);
            Select(cell);
            Changed();
            return true;
        }

        public bool SetCellEnabled(ref object vVariant, int enabled)
        {
            Cell c = Editable ? Find(vVariant) : null;
            if (c == null) return false;
            c.Enabled = enabled != 0;
            Changed();
            return true;
        }

        public bool AddMouldToFlow(int nMouldGUID, object vMouldCode, object vVariant)
        {
            if (!Editable) return false;
            moulds.Add(new[] { nMouldGUID.ToString(), Convert.ToString(vMouldCode), Convert.ToString(vVariant) });
            Changed();
            return true;
        }

        public bool AddMouldOnLoadFlow(int nMouldGUID, object vVariant)
        {
            return loaded && AddMouldToFlow(nMouldGUID, null, vVariant);
        }

        public void ClearAll()
        {
            if (!Editable) return;
            Cells.Clear();
            moulds.Clear();
            selected = null;
            loaded = false;
            Changed();
        }

        public void SetElementAlign(enumElementAlignType nType)
        {
            if (!Editable || selected == null) return;
            Rectangle s = selected.Bounds;
            foreach (Cell c in Cells)
            {
                if (nType == enumElementAlignType.Left) c.Bounds.X = s.X;
                if (nType == enumElementAlignType.Right) c.Bounds.X = s.Right - c.Bounds.Width;
                if (nType == enumElementAlignType.Top) c.Bounds.Y = s.Y;
                if (nType == enumElementAlignType.Bottom) c.Bounds.Y = s.Bottom - c.Bounds.Height;
            }
            Changed();
        }

        public void SetElementWHAlign(enumElementWHAlignType nType)
        {
            if (!Editable || selected == null) return;
            foreach (Cell c in Cells)
            {
                if (nType == enumElementWHAlignType.SameWidth) c.Bounds.Width = selected.Bounds.Width;
                else c.Bounds.Height = selected.Bounds.Height;
            }
            Changed();
        }

        public bool Save(ref object vVariant, enumAccessType nType)
        {
            XElement flow = new XElement("flow", new XAttribute("back", back.ToArgb()),
                Cells.Select(c => new XElement("cell", new XAttribute("id", c.Id), new XAttribute("type", c.Type),
                    new XAttribute("x", c.Bounds.X), new XAttribute("y", c.Bounds.Y), new XAttribute("w", c.Bounds.Width),
                    new XAttribute("h", c.Bounds.Height), new XAttribute("enabled", c.Enabled))),
                moulds.Select(m => new XElement("mould", new XAttribute("n", m[0]), new XAttribute("code", m[1]), new XAttribute("value", m[2]))));
            try
            {
                if (nType == enumAccessType.File) flow.Save((string)vVariant);
                else vVariant = flow.ToString();
            }
            catch (Exception)
            {
                return false;
            }
            changed = false;
            return true;
        }

        public bool Load(object vVariant, enumAccessType nType)
        {
            try
            {
                XElement flow = nType == enumAccessType.File ? XElement.Load((string)vVariant) : XElement.Parse((string)vVariant);
                if (flow.Name != "flow") return false;
                List<Cell> cells = flow.Elements("cell").Select(e => new Cell
                {
                    Id = (string)e.Attribute("id"),
                    Type = (enumElementType)Enum.Parse(typeof(enumElementType), (string)e.Attribute("type")),
                    Bounds = new Rectangle((int)e.Attribute("x"), (int)e.Attribute("y"), (int)e.Attribute("w"), (int)e.Attribute("h")),
                    Enabled = (bool)e.Attribute("enabled")
                }).ToList();
                moulds = flow.Elements("mould").Select(e => new[] { (string)e.Attribute("n"), (string)e.Attribute("code"), (string)e.Attribute("value") }).ToList();
                back = Color.FromArgb((int)flow.Attribute("back"));
                Cells.Clear();
                Cells.AddRange(cells);
            }
            catch (Exception)
            {
                return false;
            }
            selected = null;
            loaded = true;
            changed = false;
            Invalidate();
            return true;
        }

        public bool bNeedSave()
        {
            return changed;
        }

        public void Enable(int enabled)
        {
            this.enabled = enabled != 0;
        }

        public void SetConnectionString(ref string bstrValue)
        {
            bstrValue = new DbConnectionStringBuilder { ConnectionString = bstrValue }.ConnectionString;
        }

        void Draw(Graphics g)
        {
            g.Clear(back);
            foreach (Cell c in Cells)
            {
                g.FillRectangle(c.Enabled ? Brushes.White : Brushes.LightGray, c.Bounds);
                g.DrawRectangle(c == selected ? Pens.Blue : Pens.Black, c.Bounds);
                g.DrawString(c.Id, Font, c.Enabled ? Brushes.Black : Brushes.Gray, c.Bounds);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Draw(e.Graphics);
        }

        /// <summary>
        /// In design mode a click selects the cell under it; in run mode it calls an enabled one.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            Cell c = Cells.FindLast(x => x.Bounds.Contains(e.Location));
            if (c != null && Mode == enumRunningMode.Design) Select(c);
            else if (c != null && c.Enabled) Fire(c, true);
        }

        public bool ExportToPicture(string sFileName)
        {
            ImageFormat format;
            if (!Formats.TryGetValue(Path.GetExtension(sFileName).ToLowerInvariant(), out format)) return false;
            int w = Cells.Select(c => c.Bounds.Right).DefaultIfEmpty(0).Max() + 10;
            int h = Cells.Select(c => c.Bounds.Bottom).DefaultIfEmpty(0).Max() + 10;
            try
            {
                using (Bitmap picture = new Bitmap(w, h))
                {
                    using (Graphics g = Graphics.FromImage(picture)) Draw(g);
                    picture.Save(sFileName, format);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows the modal property dialog on a copy, so that Cancel leaves the flow as it was.
        /// </summary>
        static bool Edit(object settings)
        {
            using (Form dialog = new Form { Text = "Properties" })
            {
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
                dialog.Controls.AddRange(new Control[] { new PropertyGrid { SelectedObject = settings, Dock = DockStyle.Fill }, ok, cancel });
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                return dialog.ShowDialog() == DialogResult.OK;
            }
        }

        public void SetBackGroundProperty()
        {
            if (!Editable) return;
            Background b = new Background { Color = back };
            if (!Edit(b)) return;
            back = b.Color;
            Changed();
        }

        public void SetElemenuProperty()
        {
            if (!Editable || selected == null) return;
            Cell c = selected.Copy();
            if (!Edit(c)) return;
            Cells[Cells.IndexOf(selected)] = selected = c;
            Changed();
        }
    }
}
