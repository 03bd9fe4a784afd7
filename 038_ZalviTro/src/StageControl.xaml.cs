/*
 * Swaps user controls on a two-slot stage with an animated crossfade lasting 0.65 s. The incoming
 * control scales from 1.5 to 1, fades in and loses its blur, while the outgoing one shrinks to
 * 0.8, fades out and blurs. ShowContentBox decides which of contentControl1 and contentControl2
 * holds the current control, then queues the fade-out and fade-in on pool tasks that hand the work
 * back to the UI thread. The shared fields record which slot and control are entering and leaving.
 * _fadeOutUserControl stays set until the fade-out storyboard completes, and ShowContentBox
 * ignores calls while it is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Threading.Tasks;
using System.Threading;

namespace ZalviTro
{
    /// <summary>
    /// Interaction logic for StageControl.xaml
    /// </summary>
    public partial class StageControl : UserControl
    {
        /// <summary>
        /// The slot taking the incoming control; set by each accepted ShowContentBox call and read
        /// later by the animation code and the completion handler.
        /// </summary>
        private ContentControl _fadeInContentControl;
        private ContentControl _fadeOutContentControl;

        /// <summary>
        /// The control currently shown or being shown, compared by reference against each new
        /// request.
        /// </summary>
        private UserControl _fadeInUserControl { get; set; }
        /// <summary>
        /// Set from the start of a swap until hideUserControl_Completed clears it, and used by
        /// ShowContentBox as a busy flag.
        /// </summary>
        private UserControl _fadeOutUserControl { get; set; }

        /// <summary>
        /// Shared by the scale, opacity and blur animations, so all three finish together.
        /// </summary>
        private Duration _fadeInDuration = new Duration(TimeSpan.FromSeconds(0.65));
        private Duration _fadeOutDuration = new Duration(TimeSpan.FromSeconds(0.65));

        /// <summary>
        /// Static because OverrideMetadata throws if called twice for the same type, so the
        /// override must happen once across all instances.
        /// </summary>
        private static bool _frameRateOverridden;

        public StageControl()
        {
            InitializeComponent();
            // Both slots start with an empty placeholder, so the first call finds neither slot
            // holding its null outgoing control and is routed by the null test below.
            contentControl1.Content = new UserControl();
            contentControl2.Content = new UserControl();

            if (!_frameRateOverridden)
            {
                // Changes the default DesiredFrameRate to 30 for every Timeline in the
                // application, not only for this control's storyboards.
                Timeline.DesiredFrameRateProperty.OverrideMetadata(
                    typeof(Timeline),
                    new FrameworkPropertyMetadata { DefaultValue = 30 });
                _frameRateOverridden = true;
            }
        }

        /// <summary>
        /// Switches the stage to userControl. It returns with no effect if that control is already
        /// current or an earlier fade-out is still running, so quick repeated calls are dropped,
        /// not queued.
        /// </summary>
        public void ShowContentBox(UserControl userControl)
        {
            if (_fadeInUserControl == userControl)
                return;

            if (_fadeOutUserControl != null)
                return;

            // The current control becomes the outgoing one before any slot is chosen; the slot
            // test below then finds which ContentControl holds it.
            _fadeOutUserControl = _fadeInUserControl;
            _fadeInUserControl = userControl;

            // Example: the first call with A has no outgoing control, so A goes into slot 2. A
            // later call with B finds A in slot 2 and takes the else branch, so B goes into slot
            // 1. A third call with C finds B in slot 1 and puts C back into slot 2.
            if (contentControl1.Content == _fadeOutUserControl || _fadeOutUserControl == null)
            {
                _fadeInContentControl = contentControl2;

                if (_fadeOutUserControl != null)
                {
                    _fadeOutContentControl = contentControl1;

                    // Both animation methods marshal back through Dispatcher.Invoke, so UI objects
                    // are touched only on the UI thread, but the two tasks may reach the
                    // dispatcher in either order.
                    Task.Factory.StartNew(() => UnloadUserControl());
                }

                // The lambda reads _fadeInUserControl when the task runs, not at the moment the
                // task is queued.
                Task.Factory.StartNew(() => ShowNewUserControl(_fadeInUserControl));
            }
            else
                if (contentControl2.Content == _fadeOutUserControl)
                {
                    _fadeInContentControl = contentControl1;

                    if (_fadeOutUserControl != null)
                    {
                        _fadeOutContentControl = contentControl2;

                        Task.Factory.StartNew(() => UnloadUserControl());
                    }

                    Task.Factory.StartNew(() => ShowNewUserControl(_fadeInUserControl));
                }
                else
                {
                    // Reached when neither slot holds the outgoing control, for example when a
                    // second call comes before the first control has been assigned to its slot.
                    // The roles are then restored so the current control stays unchanged.
                    MessageBox.Show("Error in assigning transition containers", "Error", MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                    _fadeInUserControl = _fadeOutUserControl;
                    _fadeOutUserControl = null;
                }
        }

        /// <summary>
        /// Called from a pool task. The synchronous dispatch blocks that task until the storyboard
        /// has started, not until it has finished.
        /// </summary>
        private void ShowNewUserControl(UserControl userControl)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // The 150 ms sleep runs inside the dispatched delegate, so it pauses the UI thread
                // itself rather than the worker.
                Thread.Sleep(150);
                _fadeInContentControl.Content = userControl;

                // The starting radius of 8 matches the blur animation's From value, so nothing
                // jumps before the first frame.
                BlurEffect effect = new BlurEffect
                {
                    Radius = 8,
                    RenderingBias = RenderingBias.Performance,
                    KernelType = KernelType.Gaussian
                };
                // A storyboard clones a frozen Freezable on its animated path, so freezing the
                // effect does not stop the Effect.Radius animation.
                effect.Freeze();

                _fadeInContentControl.Effect = effect;

                Storyboard storyboard = new Storyboard();
                // A new transform is created each time, so values held on an earlier transform do
                // not carry over; the 0.5,0.5 origin scales around the centre.
                ScaleTransform transform = new ScaleTransform(1, 1);
                _fadeInContentControl.RenderTransformOrigin = new Point(0.5, 0.5);
                _fadeInContentControl.RenderTransform = transform;

                // The control starts 50% larger and settles to its normal size.
                DoubleAnimation scaleXAnimation = new DoubleAnimation(1.5, 1, _fadeInDuration);
                Storyboard.SetTargetProperty(scaleXAnimation, new PropertyPath("RenderTransform.ScaleX"));
                Storyboard.SetTarget(scaleXAnimation, _fadeInContentControl);
                storyboard.Children.Add(scaleXAnimation);

                DoubleAnimation scaleYAnimation = new DoubleAnimation(1.5, 1, _fadeInDuration);
                Storyboard.SetTargetProperty(scaleYAnimation, new PropertyPath("RenderTransform.ScaleY"));
                Storyboard.SetTarget(scaleYAnimation, _fadeInContentControl);
                storyboard.Children.Add(scaleYAnimation);

                DoubleAnimation opacityAnimation = new DoubleAnimation(0, 1, _fadeInDuration);
                Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath("Opacity"));
                Storyboard.SetTarget(opacityAnimation, _fadeInContentControl);
                storyboard.Children.Add(opacityAnimation);

                DoubleAnimation blurEffectAnimation = new DoubleAnimation(8, 0, _fadeInDuration);
                Storyboard.SetTargetProperty(blurEffectAnimation, new PropertyPath("Effect.Radius"));
                Storyboard.SetTarget(blurEffectAnimation, _fadeInContentControl);
                storyboard.Children.Add(blurEffectAnimation);

                // The handler reads the _fadeInContentControl field when it fires, so it clears
                // the effect on whichever slot that field names at that moment.
                storyboard.Completed += showUserControl_Completed;

                // With the default HoldEnd fill, scale 1 and opacity 1 stay applied after the
                // storyboard completes.
                storyboard.Begin();
            }));
        }

        /// <summary>
        /// The counterpart of ShowNewUserControl for the leaving slot. It shrinks the slot to 0.8,
        /// fades it from 1 to 0 and blurs it from 0 to 8, and leaves the old content in place.
        /// </summary>
        private void UnloadUserControl()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                BlurEffect effect = new BlurEffect
                {
                    Radius = 0,
                    RenderingBias = RenderingBias.Performance,
                    KernelType = KernelType.Gaussian
                };
                effect.Freeze();

                _fadeOutContentControl.Effect = effect;

                Storyboard storyboard = new Storyboard();
                ScaleTransform transform = new ScaleTransform(1, 1);
                _fadeOutContentControl.RenderTransformOrigin = new Point(0.5, 0.5);
                _fadeOutContentControl.RenderTransform = transform;

                DoubleAnimation scaleXAnimation = new DoubleAnimation(1, 0.8, _fadeOutDuration);
                Storyboard.SetTargetProperty(scaleXAnimation, new PropertyPath("RenderTransform.ScaleX"));
                Storyboard.SetTarget(scaleXAnimation, _fadeOutContentControl);
                storyboard.Children.Add(scaleXAnimation);

                DoubleAnimation scaleYAnimation = new DoubleAnimation(1, 0.8, _fadeOutDuration);
                Storyboard.SetTargetProperty(scaleYAnimation, new PropertyPath("RenderTransform.ScaleY"));
                Storyboard.SetTarget(scaleYAnimation, _fadeOutContentControl);
                storyboard.Children.Add(scaleYAnimation);

                DoubleAnimation opacityAnimation = new DoubleAnimation(1, 0, _fadeOutDuration);
                Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath("Opacity"));
                Storyboard.SetTarget(opacityAnimation, _fadeOutContentControl);
                storyboard.Children.Add(opacityAnimation);

                // The blur grows to radius 8 as the opacity falls, the reverse of the fade-in.
                DoubleAnimation blurEffectAnimation = new DoubleAnimation(0, 8, _fadeOutDuration);
                Storyboard.SetTargetProperty(blurEffectAnimation, new PropertyPath("Effect.Radius"));
                Storyboard.SetTarget(blurEffectAnimation, _fadeOutContentControl);
                storyboard.Children.Add(blurEffectAnimation);

                // Only this completion clears _fadeOutUserControl, so ShowContentBox accepts the
                // next call only after the storyboard finishes.
                storyboard.Completed += hideUserControl_Completed;

                // HoldEnd keeps the slot at opacity 0 and scale 0.8 afterwards, so the old control
                // stays invisible though it is still the slot's content.
                storyboard.Begin();
            }));
        }

        /// <summary>
        /// By the time this runs the radius has reached 0, so removing the effect object causes no
        /// visible change.
        /// </summary>
        private void showUserControl_Completed(object sender, EventArgs e)
        {
            _fadeInContentControl.Effect = null;
        }

        /// <summary>
        /// Clearing _fadeOutUserControl ends the busy state. After a first call no fade-out runs,
        /// so the field was never set.
        /// </summary>
        private void hideUserControl_Completed(object sender, EventArgs e)
        {
            _fadeOutContentControl.Effect = null;
            _fadeOutUserControl = null;
        }
    }
}
