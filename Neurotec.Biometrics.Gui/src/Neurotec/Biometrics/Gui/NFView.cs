/*
 * Fingerprint template view that maps an NFRecord onto NFingerViewBase and adds double cores to
 * selection, hover, dragging and drawing. The base view reads the template through the protected
 * size, resolution and list overrides and the Convert methods. It writes edits back through the
 * Set methods, which read an element, change it and store it again by index. Selecting a double
 * core clears core, delta and minutia selection, and selecting one of those clears the double core
 * selection. PointerTool records the offset from the pressed point to the double core on mouse
 * down and reapplies it while the left button drags.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Neurotec.Biometrics;
using Neurotec.Biometrics.Gui;

namespace Neurotec.Biometrics.Gui
{
    public class NFView : NFingerViewBase
    {
        /// <summary>
        /// Pointer tool that adds double cores to the base tool's hit testing and dragging; the
        /// base tool always gets the event first.
        /// </summary>
        public class PointerTool : NFingerViewBase.PointerTool
        {
            public override bool OnMouseDown(object sender, MouseEventArgs e)
            {
                // Only when the base tool does not take the press is a selected double core
                // considered for dragging.
                bool handled = base.OnMouseDown(sender, e);
                if (handled)
                {
                    return true;
                }

                NFView view = (NFView)sender;

                // The offset from the press to the double core's centre is kept so a drag keeps
                // the grab point under the cursor. Example: a core at (100, 80) pressed at
                // template point (97, 84) gives offsets 3 and -4.
                if (AllowMovement && (view.SelectedDoubleCoreIndex != -1))
                {

                    Point p = view.ScreenPointToTemplatePosition(e.X, e.Y);
                    var doubleCore = view._template.DoubleCores[view.SelectedDoubleCoreIndex];
                    DistanceFromCenterX = doubleCore.X - p.X;
                    DistanceFromCenterY = doubleCore.Y - p.Y;
                    view.Invalidate();
                    return true;
                }

                view.Invalidate();
                return false;
            }


            public override void OnMouseMove(object sender, MouseEventArgs e)
            {
                base.OnMouseMove(sender, e);

                NFView view = (NFView)sender;

                // Only left-button drags move anything; hover tracking is done by the view's own
                // OnMouseMove.
                if (e.Button != MouseButtons.Left)
                {
                    return;
                }

                if (!AllowMovement)
                {
                    return;
                }

                int idx = view.SelectedDoubleCoreIndex;

                Point p;

                if (idx != -1)
                {
                    p = view.ScreenPointToTemplatePosition(e.X, e.Y);
                    var doubleCore = view._template.DoubleCores[idx];
                    // The cast to ushort makes a negative sum wrap to a large value. Example: p.X
                    // of -5 with an offset of 2 gives -3, which becomes 65533. That value then
                    // fails the width check below for any narrower template, so a drag past the
                    // left or top edge is not stored.
                    doubleCore.X = (ushort)(p.X + DistanceFromCenterX);
                    doubleCore.Y = (ushort)(p.Y + DistanceFromCenterY);
                    // The moved position is written back into the template only when it lies
                    // inside the template bounds; the view repaints either way.
                    if (doubleCore.X >= 0 && doubleCore.X < view._template.Width && doubleCore.Y >= 0 && doubleCore.Y < view._template.Height)
                    {
                        view._template.DoubleCores[idx] = doubleCore;
                    }
                    view.Invalidate();
                }


            }

            protected override bool SelectFeature(NFingerViewBase fview, Point pt)
            {
                NFView view = (NFView)fview;

                bool handled = base.SelectFeature(fview, pt);

                if (handled)
                {
                    return true;
                }

                if (fview.Finger != null)
                {
                    // A double core can be picked only when singular points are shown and
                    // selection is allowed; otherwise the selection is set to -1.
                    view.SelectedDoubleCoreIndex = (view._showSingularPoints && view._allowSelection) ? view.GetDoubleCoreAtScreenPoint(pt.X, pt.Y) : -1;
                    if (view.SelectedDoubleCoreIndex != -1)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Hit-test radius, converted into template units in GetDoubleCoreAtScreenPoint.
        /// </summary>
        private const int DoubleCoreSelectRadius = 5;
        /// <summary>
        /// Source of every feature the base view reads; the overrides below use it without a null
        /// check.
        /// </summary>
        private NFRecord _template;
        /// <summary>
        /// Index into _template.DoubleCores, or -1 when no double core is selected.
        /// </summary>
        private int _selectedDoubleCoreIndex = -1;
        /// <summary>
        /// Index of the double core under the mouse, or -1; drawing adds a larger ring for it.
        /// </summary>
        private int _hoveredDoubleCoreIndex = -1;
        private EventHandler _hoveredDoubleCoreIndexChanged;
        private EventHandler _selectedDoubleCoreIndexChanged;

        /// <summary>
        /// These accessors let the base view read size, resolution and feature lists without
        /// knowing the NFRecord type.
        /// </summary>
        protected override ushort _Width
        {
            get
            {
                return _template.Width;
            }
        }

        protected override ushort _Height
        {
            get
            {
                return _template.Height;
            }
        }

        protected override ushort _HorzResolution
        {
            get
            {
                return _template.HorzResolution;
            }
        }

        protected override ushort _VertResolution
        {
            get
            {
                return _template.VertResolution;
            }
        }

        protected override IList _Minutiae
        {
            get
            {
                return _template.Minutiae;
            }
        }

        protected override IList _Cores
        {
            get
            {
                return _template.Cores;
            }
        }

        protected override IList _Deltas
        {
            get
            {
                return _template.Deltas;
            }
        }

        protected override IList _MinutiaeNeighbours
        {
            get
            {
                return _template.MinutiaeNeighbors;
            }
        }

        /// <summary>
        /// Each Convert method casts its argument to the expected template element type, so any
        /// other type throws InvalidCastException.
        /// </summary>
        protected override Core ConvertToCore(object o)
        {
            NFCore c = ((NFCore)o);

            return new NFingerViewBase.Core(c.X, c.Y, c.Angle, c.RawAngle);
        }

        protected override NFingerViewBase.Delta ConvertToDelta(object o)
        {
            NFDelta d = ((NFDelta)o);

            return new NFingerViewBase.Delta(d.X, d.Y, d.Angle1, d.Angle2, d.Angle3, d.RawAngle1, d.RawAngle2, d.RawAngle3);
        }

        protected override Minutia ConvertToMinutiae(object o)
        {
            NFMinutia n = ((NFMinutia)o);

            // Only bifurcation is kept, as a flag; every other minutia type maps to false.
            return new NFingerViewBase.Minutia(n.X, n.Y, n.Angle, n.RawAngle, n.Type == NFMinutiaType.Bifurcation);
        }

        protected override NFingerViewBase.MinutiaNeighbor ConvertMinutiaeNeighbor(object o)
        {
            NFMinutiaNeighbor mn = ((NFMinutiaNeighbor)o);

            return new NFingerViewBase.MinutiaNeighbor(mn.Index, mn.RidgeCount);
        }

        /// <summary>
        /// Builds a parallel array in the same order, so base-view neighbour indexes line up with
        /// the template's.
        /// </summary>
        protected override NFingerViewBase.MinutiaNeighbor[] ConvertMinutiaNeighbors(object o)
        {
            NFMinutiaNeighbor[] ns = ((NFMinutiaNeighbor[])o);
            NFingerViewBase.MinutiaNeighbor[] nw = new NFingerViewBase.MinutiaNeighbor[ns.Length];

            int i = 0;
            foreach (NFMinutiaNeighbor n in ns)
            {
                nw[i++] = new NFingerViewBase.MinutiaNeighbor(n.Index, n.RidgeCount);
            }

            return nw;
        }

        /// <summary>
        /// Copy, change and store back by index, so the edit reaches the template's collection and
        /// not just a local value.
        /// </summary>
        protected override void SetCore(int index, NFingerViewBase.Core core)
        {
            NFCore c = _template.Cores[index];
            c.RawAngle = core.RawAngle;
            c.Angle = core.Angle;
            c.Y = core.Y;
            c.X = core.X;
            _template.Cores[index] = c;
        }

        protected override void SetDelta(int index, NFingerViewBase.Delta delta)
        {
            NFDelta d = _template.Deltas[index];
            d.X = delta.X;
            d.Y = delta.Y;
            d.RawAngle1 = delta.RawAngle1;
            d.RawAngle2 = delta.RawAngle2;
            d.RawAngle3 = delta.RawAngle3;
            d.Angle1 = delta.Angle1;
            d.Angle2 = delta.Angle2;
            d.Angle3 = delta.Angle3;
            _template.Deltas[index] = d;
        }

        protected override void SetMinutia(int index, NFingerViewBase.Minutia minutia)
        {
            NFMinutia m = _template.Minutiae[index];
            m.X = minutia.X;
            m.Y = minutia.Y;
            m.RawAngle = minutia.RawAngle;
            m.Angle = minutia.Angle;
            _template.Minutiae[index] = m;
        }

        [Category("Behavior"), DefaultValue(null)]
        public NFRecord Template
        {
            get
            {
                return _template;
            }

            set
            {
                // Assigning the same record again returns early, so the base Finger is not set a
                // second time.
                if (_template == value)
                    return;
                // The field is replaced while LockPaint is held, so other code holding that lock
                // sees either the old record or the new one. base.Finger is set after the lock is
                // released.
                Monitor.Enter(LockPaint);
                _template = value;
                Monitor.Exit(LockPaint);
                base.Finger = value;
            }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override int SelectedMinutiaIndex
        {
            get
            {
                return _selectedMinutiaIndex;
            }

            // Selecting a minutia always clears the double core selection and raises its event,
            // even when it was already -1.
            set
            {
                _selectedDoubleCoreIndex = -1;
                OnSelectedDoubleCoreIndexChanged(EventArgs.Empty);
                base.SelectedMinutiaIndex = value;
            }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override int SelectedCoreIndex
        {
            get
            {
                return _selectedCoreIndex;
            }

            set
            {
                // Here the double core selection is cleared only when the core index actually
                // changes, but the base setter is always called. The delta setter below skips the
                // base call too when nothing changes.
                if (_selectedCoreIndex != value)
                {
                    _selectedDoubleCoreIndex = -1;
                    OnSelectedDoubleCoreIndexChanged(EventArgs.Empty);
                }
                base.SelectedCoreIndex = value;
            }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override int SelectedDeltaIndex
        {
            get
            {
                return _selectedDeltaIndex;
            }

            set
            {
                if (_selectedDeltaIndex != value)
                {
                    _selectedDoubleCoreIndex = -1;
                    OnSelectedDoubleCoreIndexChanged(EventArgs.Empty);
                    base.SelectedDeltaIndex = value;
                }
            }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SelectedDoubleCoreIndex
        {
            get
            {
                return _selectedDoubleCoreIndex;
            }

            set
            {
                if (_selectedDoubleCoreIndex == value)
                {
                    return;
                }
                // The other selections are cleared through their fields and events, not through
                // the overridden setters, which would clear the double core selection again.
                // Validation runs after this clearing, so a failing value still leaves them
                // cleared. Example: with 2 double cores, a value of 2 throws
                // ArgumentOutOfRangeException.
                _selectedCoreIndex = -1;
                OnSelectedCoreIndexChanged(EventArgs.Empty);
                _selectedDeltaIndex = -1;
                OnSelectedDeltaIndexChanged(EventArgs.Empty);
                _selectedMinutiaIndex = -1;
                OnSelectedMinutiaIndexChanged(EventArgs.Empty);

                if (value != -1)
                {
                    if ((_template == null) || !_showSingularPoints || !_allowSelection)
                        throw new InvalidOperationException();
                    if ((value < 0) || (value >= _template.DoubleCores.Count))
                        throw new ArgumentOutOfRangeException();
                }
                _selectedDoubleCoreIndex = value;
                OnSelectedDoubleCoreIndexChanged(EventArgs.Empty);
            }
        }

        protected override void ResetSelectionIndexes()
        {
            base.ResetSelectionIndexes();
            _selectedDoubleCoreIndex = -1;
            OnSelectedDoubleCoreIndexChanged(EventArgs.Empty);
            // Hover is reset without raising HoveredDoubleCoreIndexChanged.
            _hoveredDoubleCoreIndex = -1;
        }

        protected override bool SelectFeature(Point pt)
        {
            // Base features take priority; double cores are tested only when no base feature was
            // hit.
            if (base.SelectFeature(pt))
            {
                return true;
            }

            if (_allowSelection)
            {
                SelectedDoubleCoreIndex = _showSingularPoints ? GetDoubleCoreAtScreenPoint(pt.X, pt.Y) : -1;

                if (SelectedDoubleCoreIndex != -1)
                {
                    return true;
                }
            }

            return false;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Hover is not updated while panning or while a tool holds the mouse. The point goes
            // through TransformPoint before hit testing.
            if (!IsPanning)
            {
                Point pt = TransformPoint(e.X, e.Y);
                if (!_toolMouseCaptured && _template != null && _allowHover)
                {
                    SetHoveredDoubleCoreIndex(GetDoubleCoreAtScreenPoint(pt.X, pt.Y));
                }
            }
        }

        public event EventHandler HoveredDoubleCoreIndexChanged
        {
            // Synchronized locks the view instance while a handler is added or removed.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _hoveredDoubleCoreIndexChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _hoveredDoubleCoreIndexChanged -= value;
            }
        }

        public void OnHoveredDoubleCoreIndexChanged(EventArgs e)
        {
            // Repaints and refreshes the tooltip before subscribers are called, so handlers see
            // the new hover already shown.
            Invalidate();
            ShowToolTip();
            if (_hoveredDoubleCoreIndexChanged != null)
            {
                _hoveredDoubleCoreIndexChanged(this, e);
            }
        }

        public event EventHandler SelectedDoubleCoreIndexChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _selectedDoubleCoreIndexChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _selectedDoubleCoreIndexChanged -= value;
            }
        }

        public virtual void OnSelectedDoubleCoreIndexChanged(EventArgs e)
        {
            Invalidate();
            if (_selectedDoubleCoreIndexChanged != null)
            {
                _selectedDoubleCoreIndexChanged(this, e);
            }
        }

        protected override void DrawFeatures(Graphics g)
        {
            base.DrawFeatures(g);

            if (_template != null)
            {
                IList doubleCores = _template.DoubleCores;

                if (_showSingularPoints && doubleCores != null)
                {
                    int count = doubleCores.Count;
                    using (Pen pen = new Pen(_singularPointColor, 2))
                    {
                        // Unselected double cores are drawn first in the normal color. The
                        // selected one is drawn last in the selected color so it ends up on top.
                        for (int i = 0; i < count; ++i)
                        {
                            if (i != _selectedDoubleCoreIndex)
                            {
                                DrawDoubleCore((NFDoubleCore)doubleCores[i], pen, g, i == _hoveredDoubleCoreIndex);
                            }
                        }
                    }
                }

                if ((_showSingularPoints) && (_selectedDoubleCoreIndex != -1) && (doubleCores != null))
                {
                    using (Pen pen = new Pen(_selectedSingularPointColor, 2))
                    {
                        DrawDoubleCore((NFDoubleCore)doubleCores[_selectedDoubleCoreIndex], pen, g, _selectedDoubleCoreIndex == _hoveredDoubleCoreIndex);
                    }
                }
            }
        }

        private void SetHoveredDoubleCoreIndex(int value)
        {
            if (_hoveredDoubleCoreIndex == value)
            {
                return;
            }

            _hoveredDoubleCoreIndex = value;
            OnHoveredDoubleCoreIndexChanged(EventArgs.Empty);
        }

        protected virtual void DrawDoubleCore(NFDoubleCore core, Pen pen, Graphics g, bool isHovered)
        {
            // Template coordinates are scaled by the template resolution over Resolution into
            // drawing units. Example: X = 100, _horzResolution = 500, Resolution = 250 gives x =
            // 200.
            float x = (core.X * _horzResolution) / (float)Resolution;
            float y = (core.Y * _vertResolution) / (float)Resolution;

            // The marker radius is a fixed 10 units; a hovered core gets a second ring of radius
            // 15, which is 10 × 1.5.
            int r = (int)Math.Round((double)10);
            int size = 2 * r;
            g.DrawEllipse(pen, (int)Math.Round((double)(x - r)), (int)Math.Round((double)(y - r)), size, size);

            if (isHovered)
            {
                r = (int)Math.Round((double)(r * 1.5));
                size = 2 * r;
                g.DrawEllipse(pen, (x - r), (y - r), (float)size, (float)size);
            }
        }

        public int GetDoubleCoreAtScreenPoint(int x, int y)
        {
            // Inverse of the DrawDoubleCore mapping: the point is converted into template units so
            // it can be compared with stored double core positions.
            float ax = (x * Resolution) / _horzResolution;
            float ay = (y * Resolution) / _vertResolution;
            // ru is the squared hit radius, taken as the product of the radius scaled horizontally
            // and vertically. Example: with Resolution equal to both resolutions, ru = 5 × 5 = 25,
            // so a core at most 5 units away is hit.
            float ru = ((DoubleCoreSelectRadius * Resolution) / _horzResolution) * ((DoubleCoreSelectRadius * Resolution) / _vertResolution);

            IList cores = _template.DoubleCores;
            // The first double core in list order within the radius wins; -1 means none is close
            // enough.
            for (int i = 0, count = cores.Count; i != count; i++)
            {
                NFDoubleCore c = (NFDoubleCore)cores[i];
                float dx = c.X - ax;
                float dy = c.Y - ay;
                if (((dx * dx) + (dy * dy)) <= ru)
                {
                    return i;
                }
            }

            return -1;
        }
    }
}
