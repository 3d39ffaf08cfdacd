using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using System.Diagnostics;
using MelvaLia.GifMaker;

namespace MelvaLia
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // The list box is bound to the collection, so adds, removals and moves show at once.
            // Each item's text comes from ToString, which is the file path.
            lbFiles.ItemsSource = imageFiles;
        }

        ObservableCollection<ImageFile> imageFiles = new ObservableCollection<ImageFile>();

        /// <summary>
        /// 添加文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddClick(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            // Each file gets the default 200 ms delay. GenerateClick always supplies a delay of 10
            // or more, which replaces it. The same file may be added more than once.
            ofd.Filter = "图片文件(*.bmp,*.jpg,*.jpeg)|*.bmp;*.jpg;*.jpeg";
            ofd.Multiselect = true;
            if (ofd.ShowDialog() == true)
                foreach (string file in ofd.FileNames)
                {
                    var imagFile = new ImageFile(file);
                    imageFiles.Add(imagFile);
                }
        }

        // 删除文件
        private void DelClick(object sender, RoutedEventArgs e)
        {
            var image = SelectedImage;
            if (image != null)
                imageFiles.Remove(image);

        }

        /// <summary>
        /// 移动文件
        /// </summary> 
        /// <param name="moveup">是否向上移动，否则向下</param>
        private void MoveImage(bool moveup)
        {
            var image = SelectedImage;
            if (image == null)
                return;
            var index = imageFiles.IndexOf(image);
            // The first item cannot move up and the last cannot move down, which keeps the insert
            // index in range.
            if ((index == 0 && moveup) || (index == imageFiles.Count - 1 && !moveup))
                return;

            // Insert indexes refer to the list after removal; e.g. moving item 2 up removes it and
            // inserts it at 1.
            imageFiles.Remove(image);
            if (moveup)
                imageFiles.Insert(index - 1, image);
            else
                imageFiles.Insert(index + 1, image);
            // Removing the item clears the selection, so it is reselected to allow repeated moves.
            lbFiles.SelectedItem = image;
        }

        private void MoveUpClick(object sender, RoutedEventArgs e)
        {
            MoveImage(true);
        }

        private void MoveDownClick(object sender, RoutedEventArgs e)
        {
            MoveImage(false);
        }

        /// <summary>
        /// 显示预览图像
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LbFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var image = SelectedImage;
            if (image != null)
                imgPreview.Source = new BitmapImage(new Uri(image.Filename));
            else
                imgPreview.Source = null;
        }

        /// <summary>
        /// 浏览Gif文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BrowseGifFileClick(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();                        
            sfd.Filter = "GIF图片文件(*.gif)|*.gif";
            if (sfd.ShowDialog() == true)
            {
                txtGifFile.Text = sfd.FileName;
            }
        }
        /// <summary>
        /// 生成Gif文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GenerateClick(object sender, RoutedEventArgs e)
        {
            // 对参数进行验证   
            if (string.IsNullOrEmpty(txtGifFile.Text))
            {
                MessageBox.Show("请选择或填写GIF文件名");
                return;
            }

            int delay;
            // Delays under 10 are rejected here. MakeGifImage uses the same threshold, so the
            // typed delay always applies.
            if (!int.TryParse(txtDelay.Text, out delay) || delay<10)
            {
                MessageBox.Show("间隔时间填写不正确");
                return;
            }
            
            int repeat;
            // Any integer is accepted; 0 or a negative value means endless looping.
            if (!int.TryParse(txtRepeat.Text, out repeat))
            {
                MessageBox.Show("重复次数填写不正确");
                return;
            }

            try
            {
                // The copied list keeps the order shown in the list box.
                if (GifToolbox.MakeGifImage(imageFiles.ToList(), txtGifFile.Text, repeat,delay))
                {
                    if (MessageBox.Show("是否立即打开已经生成的GIF图片?", "生成GIF成功", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        Process.Start(txtGifFile.Text);
                }
                else
                    MessageBox.Show("未能成功生成GIF文件");
            }
            catch (Exception ex)
            {
                // Missing files and encoder errors are reported to the user as a message.
                MessageBox.Show(ex.Message);
            }
        }


        private ImageFile SelectedImage
        {
            get
            {
                return lbFiles.SelectedItem as ImageFile;
            }
        }
    }
}
