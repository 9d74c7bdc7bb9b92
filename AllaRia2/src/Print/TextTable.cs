/*
 * Lays out and prints a simple grid through PrintCENET.PrintCE. A TextTable owns the column
 * definitions and a list of TextRow objects. Each row builds its own view of those columns, in
 * which a span joined by AddMerge becomes one wider cell whose width is the sum of the spanned
 * widths. Row values are indexed by these merged cells, not by table columns. Print walks the rows
 * top to bottom, sizes each row to its tallest cell, draws the borders and then the text, and
 * returns the y coordinate below the last row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrintCENET;
using System.Windows.Forms;

namespace AllaRia2.Print
{
    public class TextColumn
    {
        public double Width { get; set; }
        public PrintCENET.TextHorAlign TextHorizonalAlign { get; set; }
        public PrintCENET.TextVertAlign TextVerticalAlign { get; set; }
        public TextStyle Style { get; set; }
        public TextColumn()
        {
            Style = new TextStyle();
        }

        /// <summary>
        /// Copies another column's settings; Style is a class, so both columns share one TextStyle
        /// object afterwards.
        /// </summary>
        public TextColumn(TextColumn clone)
        {
            Style = clone.Style;
            Width = clone.Width;
            TextHorizonalAlign = clone.TextHorizonalAlign;
            TextVerticalAlign = clone.TextVerticalAlign;
        }

        public TextColumn(double width)
        {
            Width = width;
            Style = new TextStyle();
        }
    }

    public class TextRow
    {
        public TextTable Table { get; internal set; }

        private List<TextColumn> _res;

        /// <summary>
        /// The list is rebuilt only after construction or a new merge; otherwise the cached list is
        /// returned, so changes made to this row's cell objects stay in place.
        /// </summary>
        public List<TextColumn> Columns
        {
            get
            {
                if (!structChanged && _res != null) return _res;
                var res = new List<TextColumn>();
                for (int i = 0; i < Table.Columns.Count; i++)
                {
                    merge m = inMerge(i);
                    // On the first build each cell copies its table column; on later builds the
                    // existing cell object is reused, so styles and alignments set on this row are
                    // kept.
                    var col = _res == null ? new TextColumn(Table.Columns[i]) : _res[ResIndex(i)];
                    if (m == null)
                    {
                        res.Add(col);
                    }
                    else
                    {
                        // A merged cell takes style and alignment from the cell at its first
                        // column and, starting from 0, the summed width of every table column in
                        // the span; widths 30, 50, 20 with a merge of 2 to 3 give cells of 30 and
                        // 70.
                        var _col = new TextColumn();
                        _col.Style = col.Style;
                        _col.TextHorizonalAlign = col.TextHorizonalAlign;
                        _col.TextVerticalAlign = col.TextVerticalAlign;
                        // Merge bounds are 1-based and inclusive, hence the -1 when turning them
                        // into list indexes.
                        i = m.first-1;
                        for (; i <= m.last -1; i++) _col.Width += Table.Columns[i].Width;
                        // The outer loop goes on with the column after the merge.
                        i = m.last - 1;
                        res.Add(_col);
                    }
                }
                _res = res;
                built = Merge.Count;
                structChanged = false;
                return _res;
            }
        }
        bool structChanged = true;
        List<merge> Merge = new List<merge>();
        /// <summary>
        /// How many merges _res was built with; merges added later are not in it yet.
        /// </summary>
        int built;
        /// <summary>
        /// The index in _res of table column i (0-based), counting the merges _res was built with.
        /// </summary>
        private int ResIndex(int i)
        {
            // With four table columns and a built merge of 2 to 3, _res holds three cells; for i =
            // 3 the merge starts before it and k shrinks by Math.Min(3, 2) - 1 = 1, giving 2.
            int k = i;
            for (int n = 0; n < built; n++)
                if (Merge[n].first - 1 < i) k -= Math.Min(i, Merge[n].last - 1) - (Merge[n].first - 1);
            return k;
        }
        /// <summary>
        /// Returns the first merge whose 1-based range contains the 0-based column i, or null.
        /// </summary>
        private merge inMerge(int i)
        {
            foreach (var m in Merge)
                if ((m.first <= i + 1) && (m.last >= i + 1))
                    return m;
            return null;
        }
        class merge
        {
            public int first, last;
            public merge(int first, int last)
            {
                this.last = last;
                this.first = first;
            }
        }

        /// <summary>
        /// Новая строка
        /// </summary>
        public TextRow() { }

        /// <summary>
        /// Columns is read with Table already set, so the value array is sized to the table's cell
        /// list. A shorter values array leaves the remaining slots null, a longer one throws
        /// OverflowException, and null entries are stored as empty strings.
        /// </summary>
        public TextRow(string[] values, TextTable table)
        {
            Table = table;
            if (values.Length > Columns.Count) throw new OverflowException();
            _values = new string[Columns.Count];
            for (int i = 0; i < values.Length; i++)
                this[i] = (values[i] == null) ? string.Empty : values[i];
            structChanged = true;
        }

        private string[] _values;
        public string this[int index]
        {
            get
            {
                if (index < 0 || index > _values.Length)
                    throw new IndexOutOfRangeException();
                return _values[index];
            }
            set
            {
                if (index < 0 || index > _values.Length)
                    throw new IndexOutOfRangeException();
                _values[index] = value;
            }
        }

        /// <summary>
        /// Joins the 1-based, inclusive table columns FirstColum to lastColumn into one cell of
        /// this row. It throws ArgumentOutOfRangeException when either end lies inside an existing
        /// merge. The cell list is rebuilt on the next Columns read, but the length of the row's
        /// value array does not change.
        /// </summary>
        public void AddMerge(int FirstColum, int lastColumn)
        {
            //проверить на дубли и НАЛОЖЕНИЯ
            foreach (var m in Merge)
                if ((m.first <= FirstColum) && (m.last >= FirstColum) || (m.first <= lastColumn) && (m.last >= lastColumn))
                    throw new ArgumentOutOfRangeException("Пересечение с существующим объединением");
            Merge.Add(new merge(FirstColum, lastColumn));
            structChanged = true;
        }
    }

    public class TextStyle
    {
        public int FontSize = 9;
        public bool TextBold;
        public bool Italic;
    }

    public class TextTable
    {

        List<TextRow> _rows = new List<TextRow>();
        public List<TextRow> Rows { get { return _rows; } }
        public List<TextColumn> Columns = new List<TextColumn>();
        public double Width = 100, X, Y;

        public TextTable() { }
        public TextTable(double x, double y, double width)
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
        }
        /// <summary>
        /// The new row's value array is still sized to the column count, so every cell is null
        /// until set through the indexer.
        /// </summary>
        public TextRow AddRow()
        {
            var _row = new TextRow(new string[0], this);
            _rows.Add(_row);
            return _row;
        }

        public TextRow AddRow(string[] values)
        {
            TextRow _row = new TextRow(values, this);
            _rows.Add(_row);
            return _row;
        }


        /// <summary>
        /// A row's height is the tallest text flow among its cells plus 4, each cell measured 8
        /// units narrower for 4 units of padding per side; cells measuring 10 and 14 give a row 18
        /// high. A failure measuring or drawing one cell is shown in a message box, and the rest of
        /// the row still prints.
        /// </summary>
        internal double Print(PrintCENET.PrintCE print)
        {
            double x = X;
            double y = Y;

            for (int i = 0; i < _rows.Count; i++)
            {
                x = X;
                double h = 0;

                //узнаем максимальную высоту строки
                for (int j = 0; j < _rows[i].Columns.Count() ; j++)
                {
                    try
                    {
                        var _h = print.GetTextFlowHeight(_rows[i][j], _rows[i].Columns[j].Width - 8);
                        if (_h > h) h = _h;
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("get h: row "+i.ToString() +" col "+j.ToString()+"\n"+ e.Message);
                    }
                }
                h += 4;
                // The outer border spans the table Width, while the separators below sit at summed
                // cell widths, so they line up only when the widths add up to Width.
                print.DrawRect(X, y, X + Width, y + h);
                x = X;
                //Рисуем таблицу
                for (int j = 0; j < _rows[i].Columns.Count(); j++)
                {
                    x += _rows[i].Columns[j].Width;
                    print.DrawLine(x, y, x, y + h);
                }
                x = X;
                for (int j = 0; j < _rows[i].Columns.Count(); j++)
                {
                    print.TextHorAlign = _rows[i].Columns[j].TextHorizonalAlign;
                    print.TextVertAlign = _rows[i].Columns[j].TextVerticalAlign;
                    try
                    {
                        string row = _rows[i][j];
                        print.DrawTextFlow(row, x + 4, y + 1, _rows[i].Columns[j].Width - 8, h);
                    }
                    catch (Exception e)
                    {
                        MessageBox.Show("print row " + i.ToString() + " col " + j.ToString() + "\n" + e.Message);
                    }
                    // Alignment goes back to left and top after every cell, so later drawing on
                    // print does not inherit this cell's alignment.
                    print.TextHorAlign = PrintCENET.TextHorAlign.hLeft;
                    print.TextVertAlign = TextVertAlign.vTop;
                    x += _rows[i].Columns[j].Width;
                }
                y += h;
            }
            // The result is the bottom of the last row, where later content can start; with no
            // rows it is Y.
            return y;
        }
    }
}
