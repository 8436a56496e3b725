/*
 * Provides two touch widgets. MyPagePanel lays its pages edge to edge inside one container panel
 * and pages by moving that container horizontally. A touch down cancels any animation, a drag
 * moves the container directly, and a release or flick calls ScrollTo, which OnUpdate then eases
 * toward the target page. Each frame, OnUpdate works out the current page from the container
 * position and raises PageChangedEvent through the CurrentPageIndex setter. MySlider scales four
 * images to its own width, maps a 0–1 position onto MinValue..MaxValue, lets the handle be
 * dragged, and raises its change event whenever the handle is repositioned.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.HighLevel.UI;
using Sce.PlayStation.HighLevel.GameEngine2D;

namespace SamuraiBeatdown
{
	public class MyPagePanel : Widget
	{
		public class PageChangedArgs : EventArgs
		{
			public int PageNumber {get; set;}
		
			public PageChangedArgs(int pageNumber) { this.PageNumber = pageNumber; }
		}
		
		public delegate void PageChangedHandler(object sender, PageChangedArgs args);
		
		
		public event PageChangedHandler PageChangedEvent;
		
		private Panel containerPanel = null;
		
		public List<LevelSelectPage> Panels 
		{
			get;
			private set;
		}
			
		private int m_pageIndex;
		public int CurrentPageIndex
		{
			get
			{
				return m_pageIndex;
			}
			// Raises the event on every assignment, even with an unchanged value; OnUpdate assigns
			// it every frame, so handlers run once per frame.
			private set
			{
				m_pageIndex = value;
				PageChangedEvent(this, new PageChangedArgs(m_pageIndex));
			}
		}
		
		/// <summary>
		/// Jumps to the page without animation; the index is clamped by ScrollTo.
		/// </summary>
		public void SetCurrentPageIndex(int page)
		{
			ScrollTo(page, false);
		}
		
		/// <summary>
		/// Centres a page that is narrower than the widget, e.g. Width 800 and PageWidth 600 give
		/// an offset of 100.
		/// </summary>
		private int PageLeftOffset
		{
			get
			{
				return (int) ((Width - PageWidth) / 2f);
			}
		}
		
		public int PageWidth
		{
			get;
			set;
		}
		
		
		private float startPos = 0.0f;
		private float nextPos = 0.0f;
		
		private float touchDownLocalPos = 0.0f;

		enum AnimationState
		{
			None,
			Drag,
			Flick
		}
		
		/// <summary>
		/// Position in page space, without the centring offset: 0 shows page 0 and -PageWidth*n
		/// shows page n.
		/// </summary>
		private float ContainerPanelX
		{
			get
			{
				return containerPanel.X - PageLeftOffset;
			}
			set
			{
				containerPanel.X = value + PageLeftOffset;
			}
		}
		
		private AnimationState state;
		
		/// <summary>
		/// True while OnUpdate is easing the container toward nextPos.
		/// </summary>
		private bool animation = false;
		
		private float animationElapsedTime = 0.0f;
		
		private float animationStartPos = 0.0f;
		
		
		// Constructor
		public MyPagePanel()
		{
			// Clipping hides the neighbouring pages that lie outside the widget bounds.
			Clip = true;
			
			containerPanel = new Panel();
			AddChildLast(containerPanel);
			
			Panels = new List<LevelSelectPage>();
			m_pageIndex = 0;
			// Lets touches on the child pages reach this widget's handler and gesture detectors.
			HookChildTouchEvent = true;
			
			state = AnimationState.None;
			TouchEventReceived += delegate(object sender, TouchEventArgs e) 
			{
				MyTouchEventHandler(e.TouchEvents);
			};
			
			var drag = new DragGestureDetector();
			drag.Direction = DragDirection.Horizontal;
			drag.DragDetected += DragEventHandler;
			AddGestureDetector(drag);
			
			var flick = new FlickGestureDetector();
			flick.Direction = FlickDirection.Horizontal;
			flick.FlickDetected += FlickEventHandler;
			AddGestureDetector(flick);
		}
	
		// Methods	
		public void AddPage(LevelSelectPage panel)
		{
			if (panel == null) 
			{
				throw new ArgumentNullException("panel");
			}

			panel.FocusStyle = FocusStyle.Manual;
			containerPanel.AddChildLast(panel);
			Panels.Add(panel);
			// Relayouts every page and snaps the container back to the current page.
			updateSize();
		}
		
		
		private void updateSize()
		{
			if (containerPanel != null)
			{
				// Page i sits at x = PageWidth*i, e.g. PageWidth 600 with three pages gives width
				// 1800 and pages at 0, 600 and 1200.
				containerPanel.Width = PageWidth * Panels.Count;
				containerPanel.Height = Height;
				for (int i = 0; i < Panels.Count; ++i) 
				{
					Panels[i].SetSize(PageWidth, Height);
					Panels[i].SetPosition(PageWidth * i, 0);
				}
				ContainerPanelX = -PageWidth * CurrentPageIndex;
			}
		}
		
		public void ScrollTo(int index, bool withAnimation)
		{
			// Clamped to the valid pages; with no pages, Min gives -1 and Max then gives 0.
			index = Math.Max(0, Math.Min(Panels.Count - 1, index));
			animationStartPos = ContainerPanelX;
			animationElapsedTime = 0.0f;
			nextPos = -PageWidth * index;
			animation = withAnimation;
			// The sound plays only when animating and when either the page changes or the
			// container is more than 100 units from the target, so a release without movement
			// stays silent.
			if (index != CurrentPageIndex || Math.Abs(animationStartPos - nextPos) > 100.0f)
			{
				if (withAnimation)
				{
					UISoundEffectManager.Instance.PlaySound("Level Swipe.wav");
				}
			}
			
			// Without animation, the index and position are set at once; otherwise OnUpdate moves
			// the container and derives the index as it goes.
			if (!animation)
			{
				CurrentPageIndex = index;
				
				ContainerPanelX = -PageWidth * CurrentPageIndex;
			}
		}
		
		protected override void OnUpdate(float elapsedTime)
		{
			base.OnUpdate(elapsedTime);
			if (animation)
			{
				animationElapsedTime += elapsedTime;
				// The remaining distance to nextPos shrinks exponentially with elapsed time and
				// snaps to the target once it is within one unit.
				ContainerPanelX = (animationStartPos - nextPos) * (float)Math.Exp(-animationElapsedTime * 0.011997601017355919) + nextPos;
				
				var diff = nextPos - ContainerPanelX;
				if (diff < 1 && diff > -1)
				{
					ContainerPanelX = nextPos;
					animation = false;
					state = AnimationState.None;
				}
			}
			
			// Rounds to the nearest page, e.g. X -950 with PageWidth 600 gives -1.58 + 0.5 =
			// -1.08, whose floor is -2, so page 2.
			int newCurrentPage = (int) (-Math.Floor(ContainerPanelX / PageWidth + 0.5f));
			if (newCurrentPage != CurrentPageIndex)
			{
				// We've changed pages, so play a sound
				UISoundEffectManager.Instance.PlaySound("Level Swipe.wav");
			}
			CurrentPageIndex = newCurrentPage;
		}
		
		/// <summary>
		/// A touch down stops the animation. A release snaps to the nearest page unless a flick has
		/// already chosen one. Touches pass on to the pages only when no drag or flick is in
		/// progress, so taps on a page still work.
		/// </summary>
		private void MyTouchEventHandler(TouchEventCollection touchEvents)
		{
			TouchEvent ev = touchEvents.PrimaryTouchEvent;
			
			if (ev.Type == TouchEventType.Down)
			{
				animation = false;
				startPos = ContainerPanelX;
				touchDownLocalPos = ev.LocalPosition.X;
				state = AnimationState.None;
			}
			
			if (ev.Type == TouchEventType.Up)
			{
				if (state != AnimationState.Flick)
				{
					ScrollTo(CurrentPageIndex, true);
				}
			}
			
			if (state != AnimationState.Drag && state != AnimationState.Flick)
			{
				touchEvents.Forward = true;
			}
		}
		
		/// <summary>
		/// The first drag event only records the touch position and enters Drag. Later events move
		/// the container by the distance since the last event, kept between the first and last
		/// page.
		/// </summary>
		private void DragEventHandler(object sender, DragEventArgs e)
		{
			if (state != AnimationState.Drag)
			{
				touchDownLocalPos = e.LocalPosition.X;
				state = AnimationState.Drag;
				return;
			}
			ContainerPanelX += e.LocalPosition.X - touchDownLocalPos;
			
			ContainerPanelX = Math.Min(0, Math.Max(-PageWidth * (Panels.Count - 1), ContainerPanelX));
			touchDownLocalPos = e.LocalPosition.X;
		}
		
		private void FlickEventHandler(object sender, FlickEventArgs e)
		{
			state = AnimationState.Flick;
			// Truncates to the page at or left of the view, e.g. X -700 with PageWidth 600 gives
			// 1. A leftward flick (negative speed) goes to page 2, and any other flick goes to
			// page 1.
			int currentPage = (int) (-ContainerPanelX / PageWidth);
			if (e.Speed.X < 0)
			{
				ScrollTo(currentPage + 1, true);
			}
			else
			{
				ScrollTo(currentPage    , true);
			}			
			animation = true;
		}
		
		// Clears all resources to get rid of cycles
		public void Deinit()
		{
			// Each page is detached, deinitialised and disposed. After that containerPanel is
			// null, so updateSize skips its layout.
			foreach (var panel in Panels)
			{
				containerPanel.RemoveChild(panel);
				panel.Deinit();
				panel.Dispose();
			}
			Panels.Clear();
			containerPanel.Dispose();
			RemoveChild(containerPanel);
			containerPanel = null;

		}
	}
	
	
	public class MySlider : Widget
	{
		public class MySliderValueChangedArgs : EventArgs
		{
			public float Value {get; set;}
		
			public MySliderValueChangedArgs(float val) { this.Value = val; }
		}
		
		public delegate void MySliderValueChangedHandler(object sender, MySliderValueChangedArgs args);
		
		public event MySliderValueChangedHandler MySliderValueChangedEvent;
		
		private ImageBox SliderBackground = null;
		private ImageBox SliderFill = null;
		private ImageBox Holder = null;
		private ImageBox PressedHolder = null;
		
		/// <summary>
		/// Scale from the background image to the widget width, applied to every image so their
		/// proportions match.
		/// </summary>
		private float m_widthRatio = 0.0f;
		
		public float MinValue
		{
			get;
			set;
		}
		
		public float MaxValue
		{
			get;
			set;
		}
		
		private float m_currentPercent = 0.0f;
		
		private float m_sliderSelectOffset = 0.0f;
		
		public float Value 
		{
			get
			{
				// A linear mapping, e.g. MinValue 0, MaxValue 10 and percent 0.3 give 3. The
				// setter inverts it and repositions the handle, which raises the change event.
				return m_currentPercent * (MaxValue - MinValue) + MinValue;
			}
			set
			{
				m_currentPercent = (value - MinValue) / (MaxValue - MinValue);
				UpdatePosition();
			}
		}
		
		private bool m_sliderSelected = false;
		
		// Constructor
		public MySlider(ImageBox sliderBackground, ImageBox sliderFill, ImageBox sliderSquare, ImageBox sliderSquarePressed)
		{			
			SliderBackground = sliderBackground;
			SliderBackground.ImageScaleType = ImageScaleType.Center;
			SliderFill = sliderFill;
			SliderFill.ImageScaleType = ImageScaleType.Center;
			Holder = sliderSquare;
			Holder.ImageScaleType = ImageScaleType.Center;
			PressedHolder = sliderSquarePressed;
			// The pressed image copies the handle's placement and is visible only while the handle
			// is held.
			PressedHolder.ImageScaleType = Holder.ImageScaleType;
			
			this.AddChildLast(SliderBackground);
			this.AddChildLast(SliderFill);
			this.AddChildLast(Holder);
			this.AddChildLast(PressedHolder);
			
			this.MinValue = 0.0f;
			this.MaxValue = 1.0f;
			
			m_sliderSelected = false;
			m_sliderSelectOffset = 0.0f;
			
			this.HookChildTouchEvent = true;
			// Touches on the child images are routed to HolderTouched.
			this.TouchEventReceived += HolderTouched;

			UpdateSize();
		}
		
        public override void SetSize(float width, float height)
		{
			base.SetSize(width, height);
			UpdateSize();
		}
		
		private void UpdateSize()
		{
			// E.g. a width of 300 with a 600-wide background image gives 0.5, so every image is
			// drawn at half size.
			m_widthRatio = Width / SliderBackground.Image.Width;
			SliderBackground.SetSize(SliderBackground.Image.Width * m_widthRatio, SliderBackground.Image.Height * m_widthRatio);
			SliderFill.SetSize(SliderFill.Image.Width * m_widthRatio, SliderFill.Image.Height * m_widthRatio);
			Holder.SetSize(Holder.Image.Width * m_widthRatio, Holder.Image.Height * m_widthRatio);
			PressedHolder.SetSize(Holder.Width, Holder.Height);
			
			SliderBackground.SetPosition(Width / 2 - SliderBackground.Width / 2, Height / 2 - SliderBackground.Height / 2);
			SliderFill.SetPosition(Width / 2 - SliderFill.Width / 2, Height / 2 - SliderFill.Height / 2);
			// The handle is centred vertically, then raised 4 units scaled to the screen size.
			Holder.SetPosition(0.0f, Height / 2 - Holder.Height / 2 - 4.0f * Game.Instance.ProportionalScreenSizeScaling);
			PressedHolder.SetPosition(Holder.X, Holder.Y);
			
			UpdatePosition();
			// Resizing also releases the handle and hides the pressed image.
			DeselectSlider();
		}
		
		private void UpdatePosition()
		{
			// Centres the handle on the percent position plus the grab offset, kept inside the
			// track.
			Holder.X = Width * m_currentPercent - Holder.Width / 2 + m_sliderSelectOffset;
			Holder.X = Math.Max(0.0f, Math.Min(Width - Holder.Width, Holder.X));
			PressedHolder.X = Holder.X;
			
			// The fill width follows the percent, e.g. 0.25 gives a quarter of the scaled fill
			// image.
			SliderFill.SetSize(SliderFill.Image.Width * m_widthRatio * m_currentPercent, SliderFill.Height);

			if (MySliderValueChangedEvent != null)
				MySliderValueChangedEvent(this, new MySliderValueChangedArgs(Value));
		}

		private void HolderTouched(object sender, TouchEventArgs e)
		{
			TouchEvent ev = e.TouchEvents.PrimaryTouchEvent;
			switch(ev.Type)
			{
				case TouchEventType.Down:
				{
					if (Holder.HitTest(ev.WorldPosition))
					{
						// The gap between the handle centre and the finger is stored. Since Move
						// sets percent to x/Width, UpdatePosition then keeps the handle at that
						// same gap from the finger.
						m_sliderSelectOffset = Holder.X + Holder.Width / 2 - ev.LocalPosition.X;
						SelectSlider();
					}
					break;
				}
				case TouchEventType.Up:
				{
					DeselectSlider();
					break;
				}
				case TouchEventType.Move:
				{
					if (m_sliderSelected)
					{
						// Percent is the touch x over the widget width, kept between 0 and 1.
						m_currentPercent = Math.Max(0.0f, Math.Min(1.0f, ev.LocalPosition.X / Width));
						UpdatePosition();
					}
					break;
				}
			}
		}

		private void SelectSlider()
		{
			m_sliderSelected = true;
			PressedHolder.Visible = true;
		}

		
		private void DeselectSlider()
		{
			m_sliderSelected = false;
			PressedHolder.Visible = false;
		}
		
		public bool IsPressed()
		{
			// Pressed state is read from the visibility of the pressed image, which SelectSlider
			// and DeselectSlider toggle.
			return PressedHolder.Visible;
		}
	}
}
