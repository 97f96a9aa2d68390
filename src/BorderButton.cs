/*
 * Extends Button with brushes, thicknesses and a corner radius for hover and selected looks, all
 * as dependency properties so styles and bindings can set them. Only IsSelected has behaviour in
 * code. When it turns on, the button's current background, border brush and border thickness are
 * saved and replaced by the selected values. When it turns off, the saved values are put back.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WebFlashHub
{
    public class BorderButton : Button
    {
        /// <summary>
        /// The hover and radius properties have no change callback, so setting them runs no code
        /// here; they only hold values for whatever template or style reads them.
        /// </summary>
        public static readonly DependencyProperty HoverColorProperty = DependencyProperty.Register(
    "HoverColor", typeof(Brush), typeof(BorderButton), new PropertyMetadata(null));

        public static readonly DependencyProperty HoverBorderColorProperty = DependencyProperty.Register(
    "HoverBorderColor", typeof(Brush), typeof(BorderButton), new PropertyMetadata(null));

        public static readonly DependencyProperty BorderRadiusProperty = DependencyProperty.Register(
    "BorderRadius", typeof(double), typeof(BorderButton), new PropertyMetadata((double)0));

        public static readonly DependencyProperty HoverBorderThicknessProperty = DependencyProperty.Register(
    "HoverBorderThickness", typeof(Thickness), typeof(BorderButton), new PropertyMetadata(new Thickness()));

        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
    "SelectedColor", typeof(Brush), typeof(BorderButton), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedBorderColorProperty = DependencyProperty.Register(
    "SelectedBorderColor", typeof(Brush), typeof(BorderButton), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedBoderThicknessProperty = DependencyProperty.Register(
    "SelectedBoderThickness", typeof(Thickness), typeof(BorderButton), new PropertyMetadata(new Thickness()));

        /// <summary>
        /// The default of false means the first selection always goes from false to true, so the
        /// defaults are saved before any restore. WPF calls the callback only when the value
        /// actually changes, so setting true twice does not overwrite the saved look with the
        /// selected one.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
          "IsSelected", typeof(bool), typeof(BorderButton),
          new PropertyMetadata(false, new PropertyChangedCallback(OnSelectedPropertyChanged)));

        public Brush HoverColor
        {
            get { return (Brush)GetValue(HoverColorProperty); }
            set { SetValue(HoverColorProperty, value); }
        }

        public Brush HoverBorderColor
        {
            get { return (Brush)GetValue(HoverBorderColorProperty); }
            set { SetValue(HoverBorderColorProperty, value); }
        }

        public double BorderRadius
        {
            get { return (double)GetValue(BorderRadiusProperty); }
            set { SetValue(BorderRadiusProperty, value); }
        }

        public Thickness HoverBorderThickness
        {
            get { return (Thickness)GetValue(HoverBorderThicknessProperty); }
            set { SetValue(HoverBorderThicknessProperty, value); }
        }

        public Brush SelectedColor
        {
            get { return (Brush)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public Brush SelectedBorderColor
        {
            get { return (Brush)GetValue(SelectedBorderColorProperty); }
            set { SetValue(SelectedBorderColorProperty, value); }
        }

        public Thickness SelectedBoderThickness
        {
            get { return (Thickness)GetValue(SelectedBoderThicknessProperty); }
            set { SetValue(SelectedBoderThicknessProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        static private void OnSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = d as BorderButton;
            if (button == null)
                return;
            // Saving must happen before the swap. Reversing these steps would store the selected
            // colours as the defaults, and the button could never return to its normal look.
            if ((bool)e.NewValue)
            {
                button.defaultBackground = button.Background;
                button.defaultBorderBrush = button.BorderBrush;
                button.defaultBorderThickness = button.BorderThickness;

                button.Background = button.SelectedColor;
                button.BorderBrush = button.SelectedBorderColor;
                button.BorderThickness = button.SelectedBoderThickness;
            }
            else
            {
                // Restores whatever was current at the moment of selection, so a Background set
                // while the button is selected is replaced on deselection.
                button.Background = button.defaultBackground;
                button.BorderBrush = button.defaultBorderBrush;
                button.BorderThickness = button.defaultBorderThickness;
            }
        }
        /// <summary>
        /// Snapshot of the unselected look, written only on selection and read only on deselection.
        /// </summary>
        private Brush defaultBackground;
        private Brush defaultBorderBrush;
        private Thickness defaultBorderThickness;
    }

}
