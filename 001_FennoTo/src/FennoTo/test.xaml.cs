/*
 * Window whose constructor builds two spline keyframe animations and keeps them in fields, one
 * reaching 300 and one reaching 0, each after 500 ms.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using JalsaLia;
using JalsaLia.Draw;
using JalsaLia.WPF;
using FennoTo.Classes;
using FennoTo.Properties;

namespace FennoTo
{
    /// <summary>
    /// test.xaml の相互作用ロジック
    /// </summary>
    public partial class test : Window
    {
        /// <summary>
        /// Goes to 300 over 500 ms. Both KeySpline control points, (0.1,0.1) and (0.5,0.5), lie on
        /// the line y = x, so the easing curve is y = x and the motion is linear: at 250 ms the
        /// value is halfway from its start to 300.
        /// </summary>
        System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames animation = new System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames();
        /// <summary>
        /// Same timing and spline as the other animation, but going back to 0.
        /// </summary>
        System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames animationR = new System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames();

        public test()
        {
            InitializeComponent();
            // Keyframes have to be creted here, otherwise somehow SplineDoubleKeyFrame cannot find the parent.
            System.Windows.Media.Animation.SplineDoubleKeyFrame st = new  System.Windows.Media.Animation.SplineDoubleKeyFrame(300, System.Windows.Media.Animation.KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(500)), new System.Windows.Media.Animation.KeySpline(0.1,0.1,0.5,0.5));
            animation.KeyFrames.Add(st);

            System.Windows.Media.Animation.SplineDoubleKeyFrame r = new System.Windows.Media.Animation.SplineDoubleKeyFrame(0, System.Windows.Media.Animation.KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(500)), new System.Windows.Media.Animation.KeySpline(0.1, 0.1, 0.5, 0.5));
            animationR.KeyFrames.Add(r);
        }

        private void WindowsFormsHost_Loaded(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
        }
    }
}
