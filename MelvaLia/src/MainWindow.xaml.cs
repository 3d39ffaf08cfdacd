/*
 * Lets the user collect image files in an ordered list, preview the selected one, and write them
 * out as an animated GIF. The ObservableCollection bound to the list box is the shared state: the
 * add, delete and move handlers edit it, and the list box and preview follow it. Generate
 * validates the text fields, then passes the collection in display order to
 * GifToolbox.MakeGifImage and reports the outcome in message boxes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MelvaLia.GifMaker;
using System.Windows;
using System.Diagnostics;

namespace MelvaLia {
    public partial class MainWindow : System.Windows.Window {
        public MainWindow() {
            InitializeComponent();
            Debug.WriteLine(Height.ToString());
            Debug.WriteLine(Width.ToString());

            // Binding the collection here makes every Add, Remove and Insert appear in the list
            // box without further code.
            lbFiles.ItemsSource = imageFiles;
        }

        ObservableCollection<ImageFile> imageFiles = new ObservableCollection<ImageFile>();

        #region event handlers
        private void AddClick(object sender, RoutedEventArgs e) {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "图片文件(*.bmp,*.jpg,*.jpeg)|*.bmp;*.jpg;*.jpeg";
            dlg.Multiselect = true;
            if (dlg.ShowDialog().GetValueOrDefault()) {
                foreach (var file in dlg.FileNames) {
                    // Each added file gets ImageFile's default delay, which generation ignores
                    // because the entered delay is always at least 10.
                    var imgFile = new ImageFile(file);
                    imageFiles.Add(imgFile);
                }
            }
        }

        private void DelClick(object sender, RoutedEventArgs e) {
            var img = SelectedImage; 
            if (img != null) {
                imageFiles.Remove(img);
            }
        }

        private void MoveImage(bool moveup) {
            var img = SelectedImage;
            if (img == null) return;
            var idx = imageFiles.IndexOf(img); 
            // Nothing to do when moving the first item up or the last item down; for example, with
            // three items, index 2 moved down stops here.
            if (idx == 0 && moveup || idx == imageFiles.Count - 1 && !moveup) return;
            // After Remove, later items shift down by one, so inserting at idx - 1 or idx + 1 puts
            // the item exactly one slot from where it was.
            imageFiles.Remove(img);
            if (moveup)
                imageFiles.Insert(idx - 1, img);
            else
                imageFiles.Insert(idx + 1, img);
            // Removing the item cleared the selection, so it is selected again for repeated moves.
            lbFiles.SelectedItem = img;
        }

        private void MoveUpClick(object sender, RoutedEventArgs e) {
            MoveImage(true);           
        }

        private void MoveDownClick(object sender, RoutedEventArgs e) {
            MoveImage(false);
        }

        private void LbFiles_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            var img = SelectedImage;
            if(img != null)
                imgPreview.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(img.Filename));
            else
                imgPreview.Source = null;
        }

        private void BrowseGifFileClick(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter  = "GIF图片文件(*.gif)|*.gif";
            if (dlg.ShowDialog().GetValueOrDefault()) {
                txtGifFile.Text = dlg.FileName;
            }

        }

        private void GenerateClick(object sender, RoutedEventArgs e) {
            if(string.IsNullOrEmpty(txtGifFile.Text)) {
                MessageBox.Show("请选择或填写GIF文件名");
                return;
            } 
            int delay;
            // Values below 10 are rejected because MakeGifImage only uses the entered delay from
            // 10 upward.
            if(!int.TryParse(txtDelay.Text,out delay) || delay < 10) {
                MessageBox.Show("间隔时间填写不正确");
                return;
            }
            int repeat;
            if(!int.TryParse(txtRepeat.Text, out repeat)) {
                MessageBox.Show("重复次数填写不正确");
                return;
            }

            try {
                // An empty list makes MakeGifImage throw, and the catch below shows that message;
                // a missing image file is reported the same way.
                if (GifToolbox.MakeGifImage(imageFiles.ToList(), txtGifFile.Text, repeat, delay)) {
                    if (MessageBox.Show("是否立即打开已经生成的GIF图片?", "生成GIF成功", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        Process.Start(txtGifFile.Text);
                 }
                 else
                     MessageBox.Show("未能成功生成GIF文件");
            } catch(Exception ex) {
                MessageBox.Show(ex.Message);
            }
        }

        #endregion //event handlers

        #region properties
        private ImageFile SelectedImage { get { return lbFiles.SelectedItem as ImageFile; } }
       
        #endregion //properties
    }
}
