/*
 * Shows an NVoice's status, whether voice is detected and its sound level, using labels and a
 * progress bar in a table. Assigning Voice subscribes to events of the voice, of its object
 * collection and of the collection's first NSAttributes object. Each handler only posts Invalidate
 * to the UI thread, and OnInvalidated then reruns UpdateUI to copy the current values into the
 * controls. Collection additions and removals change which attributes object is tracked, and
 * Dispose detaches all handlers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Linq;

namespace Neurotec.Biometrics.Gui
{
	/// <summary>
	/// Displays voice detection status and sound level for an <see cref="NVoice"/> subject.
	/// </summary>
	public class NVoiceView : ContainerControl
	{
		private Label lblStatus;
		private Label lblVoiceActivity;
		private Label lblSoundLevel;
		private ProgressBar pbSoundLevel;
		private TableLayoutPanel tableLayoutPanel;

		private NVoice _voice;
		private NSAttributes _attributes;
		private IContainer components;

		
		public NVoiceView()
		{
			// WinForms accepts a transparent BackColor only after this style is enabled, so the
			// two lines must stay in this order.
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			BackColor = Color.Transparent;

			InitializeComponent();
		}
		

		/// <summary>
		/// NVoice object this NVoiceView is associated with.
		/// </summary>
		public NVoice Voice
		{
			get
			{
				return _voice;
			}
			set
			{
				// Handlers are removed from the old voice and attributes before the field changes,
				// then attached to the new ones; Invalidate then refreshes the labels through
				// OnInvalidated.
				if (_voice != value)
				{
					UnsubscribeFromVoiceEvents();

					_voice = value;

					SubscribeToVoiceEvents();

					UpdateUI();

					Invalidate();
				}
			}
		}

		private void InitializeComponent()
		{
			tableLayoutPanel = new TableLayoutPanel();
			lblStatus = new Label();
			lblVoiceActivity = new Label();
			lblSoundLevel = new Label();
			pbSoundLevel = new ProgressBar();
			tableLayoutPanel.SuspendLayout();
			SuspendLayout();

			tableLayoutPanel.ColumnCount = 3;
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120));
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
			tableLayoutPanel.Controls.Add(lblStatus, 0, 0);
			tableLayoutPanel.Controls.Add(lblVoiceActivity, 0, 1);
			tableLayoutPanel.Controls.Add(lblSoundLevel, 1, 1);
			tableLayoutPanel.Controls.Add(pbSoundLevel, 2, 1);
			tableLayoutPanel.Dock = DockStyle.Fill;
			tableLayoutPanel.Location = new Point(0, 0);
			tableLayoutPanel.Name = "tableLayoutPanel";
			tableLayoutPanel.RowCount = 3;
			tableLayoutPanel.RowStyles.Add(new RowStyle());
			tableLayoutPanel.RowStyles.Add(new RowStyle());
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tableLayoutPanel.Size = new Size(0, 0);
			tableLayoutPanel.TabIndex = 0;

			lblStatus.AutoSize = true;
			tableLayoutPanel.SetColumnSpan(lblStatus, 3);
			lblStatus.Location = new Point(3, 0);
			lblStatus.Name = "lblStatus";
			lblStatus.Padding = new Padding(5, 5, 0, 10);
			lblStatus.Size = new Size(1, 15);
			lblStatus.TabIndex = 0;
			lblStatus.Text = "Status: None";

			lblVoiceActivity.AutoSize = true;
			lblVoiceActivity.Dock = DockStyle.Fill;
			lblVoiceActivity.Location = new Point(3, 15);
			lblVoiceActivity.Name = "lblVoiceActivity";
			lblVoiceActivity.Padding = new Padding(5, 0, 0, 0);
			lblVoiceActivity.Size = new Size(114, 20);
			lblVoiceActivity.TabIndex = 0;
			lblVoiceActivity.Text = "Voice detected: No";
			lblVoiceActivity.TextAlign = ContentAlignment.MiddleLeft;

			lblSoundLevel.AutoSize = true;
			lblSoundLevel.Dock = DockStyle.Fill;
			lblSoundLevel.Location = new Point(123, 15);
			lblSoundLevel.MinimumSize = new Size(50, 0);
			lblSoundLevel.Name = "lblSoundLevel";
			lblSoundLevel.Padding = new Padding(5, 0, 0, 0);
			lblSoundLevel.Size = new Size(71, 20);
			lblSoundLevel.TabIndex = 0;
			lblSoundLevel.Text = "Sound level:";
			lblSoundLevel.TextAlign = ContentAlignment.MiddleLeft;

			pbSoundLevel.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
			| AnchorStyles.Right)));
			pbSoundLevel.Location = new Point(200, 18);
			pbSoundLevel.Name = "pbSoundLevel";
			pbSoundLevel.Size = new Size(1, 14);
			pbSoundLevel.TabIndex = 0;

			Controls.Add(tableLayoutPanel);
			tableLayoutPanel.ResumeLayout(false);
			tableLayoutPanel.PerformLayout();
			ResumeLayout(false);
		}

		private void UnsubscribeFromVoiceEvents()
		{
			if (_voice != null)
			{
				_voice.Objects.CollectionChanged -= OnObjectsCollectionChanged;
				_voice.PropertyChanged -= OnVoicePropertyChanged;
			}
			if (_attributes != null)
			{
				_attributes.PropertyChanged -= OnAttributesPropertyChanged;
			}
		}

		private void SubscribeToVoiceEvents()
		{
			_attributes = null;
			if (_voice != null)
			{
				_voice.Objects.CollectionChanged += OnObjectsCollectionChanged;
				_voice.PropertyChanged += OnVoicePropertyChanged;

				// Only the first object in the collection is tracked; with an empty collection
				// _attributes stays null and the view shows "No" with a zero level.
				_attributes = _voice.Objects.ToArray().FirstOrDefault();
				if (_attributes != null)
				{
					_attributes.PropertyChanged += OnAttributesPropertyChanged;
				}
			}
		}

		private void OnVoicePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Events may arrive on other threads, so BeginInvoke posts the refresh to the UI
			// thread; without a handle there is nothing to post to.
			if (!IsDisposed && IsHandleCreated)
			{
				if (e.PropertyName == "Status")
				{
					this.BeginInvoke((MethodInvoker)this.Invalidate);
				}
			}
		}

		private void OnAttributesPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!IsDisposed && IsHandleCreated)
			{
				if ((e.PropertyName == "SoundLevel") || (e.PropertyName == "IsVoiceDetected"))
				{
					this.BeginInvoke((MethodInvoker)this.Invalidate);
				}
			}
		}

		private void OnObjectsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (!IsDisposed && IsHandleCreated)
			{
				if (e.Action == NotifyCollectionChangedAction.Add)
				{
					this.BeginInvoke((Action)(() =>
					{
						// The callback runs later, so the sender's owner is compared with the
						// current voice to ignore events from a voice replaced in the meantime.
						// Only the first added item is taken.
						if (Object.Equals(((NVoice.ObjectCollection)sender).Owner, _voice))
						{
							_attributes = (NSAttributes)e.NewItems[0];
							_attributes.PropertyChanged += OnAttributesPropertyChanged;
						}
					}));
				}
				else if ((e.Action == NotifyCollectionChangedAction.Remove) || (e.Action == NotifyCollectionChangedAction.Reset))
				{
					this.BeginInvoke((Action)(() =>
					{
						if (Object.Equals(((NVoice.ObjectCollection)sender).Owner, _voice))
						{
							if (_attributes != null)
							{
								_attributes.PropertyChanged -= OnAttributesPropertyChanged;
							}
							_attributes = null;
						}
					}));
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Detaches from the voice and attributes so their events stop reaching this control
			// once it is disposed.
			UnsubscribeFromVoiceEvents();
			_voice = null;
			_attributes = null;

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void UpdateUI()
		{
			if (_voice != null)
			{
				lblStatus.Text = string.Format("Status: {0}", _voice.Status); ;
			}
			else
			{
				lblStatus.Text = "Status: None";
			}
			if (_attributes != null)
			{
				lblVoiceActivity.Text = string.Format("Voice detected: {0}", _attributes.IsVoiceDetected ? "Yes" : "No");
				// SoundLevel is clamped to 0..1 and scaled to the bar's default 0..100 range: 0.42
				// gives 42, 1.7 gives 100, and -0.3 gives 0.
				double soundLevel = Math.Min(Math.Max(0, _attributes.SoundLevel), 1);
				pbSoundLevel.Value = (int)(soundLevel * 100);
			}
			else
			{
				lblVoiceActivity.Text = "Voice detected: No";
				pbSoundLevel.Value = 0;
			}
		}

		protected override void OnInvalidated(InvalidateEventArgs e)
		{
			// Every Invalidate, including those posted by the event handlers, refreshes the texts
			// and the bar before the base handling runs.
			UpdateUI();
			base.OnInvalidated(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// In the designer the transparent control gets a dashed outline around its bounds.
			if (this.DesignMode)
			{
				Graphics g = e.Graphics;
				using (var pen = new Pen(Color.Black, 1))
				{
					pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
					g.DrawRectangle(pen, 0, 0, Width, Height);
				}
			}
			base.OnPaint(e);
		}
	}
}
