/*
 * Builds, copies and converts segment controls between three forms: WPF views whose DataContext is
 * a segment model, simulator data objects, and LDB file records. Copying creates a fresh view of
 * the same runtime type through Activator. It then either shares the old model or builds a new
 * model tree whose children point at the new parent. Saving turns views into simulator data
 * through ConvertToIconSimutlorData. Loading goes the other way: the ConvertTo and ConverTo
 * methods pair CreatSegmentModel with CreatSegmentElement, then bind colours and com/seg table
 * entries by step name. Custom segments hold child views in CustomItemsControl, and most paths
 * here recurse one level into them.
 */
using Q_LCD.Core.LdbFile;
using Q_LCD.Core.Utilities;
using Q_LCD.Model.CircuitModel;
using Q_LCD.Model.Image;
using Q_LCD.Model.LdbFile;
using Q_LCD.Model.Project;
using Q_LCD.Model.SegmentModel;
using Q_LCD.Model.SimutlorData.IconBaseData;
using Q_LCD.Model.SimutlorData.IconBaseData.IconSimutlor;
using Q_LCD.View;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using Path = System.Windows.Shapes.Path;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;

namespace Q_LCD.Service;

/// <summary>
/// Segment分段创建、复制、类型变更类.
/// </summary>
internal class SegmentService
{
    /// <summary>
    /// 复制Segment段.
    /// </summary>
    /// <param name="segmentElement">需要复制的段.</param>
    /// <param name="newDataContext">是否新建DataContext.</param>
    /// <returns>新的Segment.</returns>
    public FrameworkElement CopySegmentElement(FrameworkElement segmentElement, bool newDataContext = true)
    {
        // Any failure ends in the catch below and yields null, including a null segmentElement
        // whose GetType throws; ConvertToCustomSegment depends on this when no template is found.
        try
        {
            var type = segmentElement.GetType();
            // The new view is built with the parameterless constructor of the old view's type. If
            // that fails, CraetSegmentElement returns null; SetDataContext then either throws on
            // it, which the catch turns into null, or leaves it untouched, so the method returns
            // null either way.
            var element = CraetSegmentElement(type);
            // With newDataContext true the new view gets a newly built model, and custom segments
            // also get newly built children; with false it shares the old DataContext object.
            SetDataContext(segmentElement, element, newDataContext);
            return element;
        }
        catch (Exception)
        {
            return null;
        }
    }
    /// <summary>
    /// 根据数据上下文复制Segment数据.
    /// </summary>
    /// <param name="model">需要复制的数据上下文.</param>
    /// <returns>新的数据上下文.</returns>
    public AbstractSegmentModel CopyCustomChildSegmentModel(AbstractSegmentModel model)
    {
        // The four type tests run in this order and the first match wins; a model that matches
        // none of them gives null.
        if (model is MuiltPathSegmentModel)
        {
            var moutiModel = model as MuiltPathSegmentModel;
            return CopyMuiltPathDataContext(moutiModel);
        }
        if (model is ImageSegmentModel)
        {
            var imageModel = model as ImageSegmentModel;
            var source = imageModel.IconSource.Source;
            // CopyImageDataContext keeps the same IconSource reference, so the copy's IconSource
            // is then swapped for a new ImageDataModel. That model wraps a WriteableBitmap built
            // from the old bitmap, so later pixel changes to the copy do not reach the original
            // image object.
            var copy = CopyImageDataContext(imageModel);
            copy.IconSource = new ImageDataModel()
            {
                Source = new WriteableBitmap(source)
            };
            return copy;
        }
        if (model is MatrixSegmentModel)
        {
            var matrixModel = model as MatrixSegmentModel;
            return CopyMartixDataContext(matrixModel);
        }
        if (model is PathSegmentModel)
        {
            var singleModel = model as PathSegmentModel;
            return CopyPathSegmentDataContext(singleModel);
        }
        return null;
    }
    /// <summary>
    /// 通过数据上下文创建View.
    /// </summary>
    public FrameworkElement CreatSegmentView(AbstractSegmentModel model)
    {
        // The model object itself becomes the DataContext and nothing is copied. Multi-path models
        // carry their view type in UiElementType, so one branch serves every digit-style control,
        // while the other three model kinds map to a fixed view class.
        if (model is MuiltPathSegmentModel)
        {
            var muiltModel = model as MuiltPathSegmentModel;
            // If the stored type cannot be constructed, CraetSegmentElement yields null and this
            // method returns null before touching DataContext.
            var element = CraetSegmentElement(muiltModel.UiElementType);
            if (element == null)
            {
                return null;
            }
            element.DataContext = model;
            return element;
        }
        if (model is ImageSegmentModel)
        {
            var imageModel = model as ImageSegmentModel;
            var element = new ImageSegment()
            {
                DataContext = model
            };
            return element;
        }
        if (model is MatrixSegmentModel)
        {
            var matrixModel = model as MatrixSegmentModel;
            var element = new MatrixSegment()
            {
                DataContext = model
            };
            return element;
        }
        if (model is PathSegmentModel)
        {
            var singleModel = model as PathSegmentModel;
            var element = new PathSegmentView()
            {
                DataContext = model
            };
            return element;
        }
        return null;
    }
    /// <summary>
    /// 创建自定义段.
    /// </summary>
    /// <param name="selectElement">选中的元素.</param>
    /// <param name="sizeValue">新元素的尺寸.</param>
    /// <param name="topValue">元素在画布中的Y轴位置.</param>
    /// <param name="leftValue">元素在画布中的X轴位置.</param>
    public CustomSegment CreatCustomSegment(List<FrameworkElement> selectElement, Size sizeValue, double topValue, double leftValue)
    {
        // The fresh name is stored both as the view's Name and as the model's CustomUiElementName;
        // ConvertToCustomSegment later finds templates by comparing a view's Name with the
        // CustomName saved from this field.
        var name = GetNewCustomName();
        var customSegment = new CustomSegment
        {
            Name = name
        };
        var size = sizeValue;
        var left = leftValue;
        var top = topValue;
        // PanelSource records the container's own size from sizeValue, while Left and Top place it
        // on the canvas. All child positions below are made relative to these two values.
        var model = new CustomSegmentModel
        {
            CustomUiElementName = name,
            PanelSource = new PanelSourceModel
            {
                Width = size.Width,
                Height = size.Height
            },
            Left = left,
            Top = top
        };
        customSegment.DataContext = model;
        var buildingItems = customSegment.CustomItemsControl;
        // Selected custom segments are flattened: their children are copied one level up into the
        // new container instead of nesting the whole custom segment inside it.
        foreach (FrameworkElement eleChild in selectElement)
        {
            if (eleChild is CustomSegment)
            {
                var childCustom = eleChild as CustomSegment;
                var parchildLeft = Canvas.GetLeft(childCustom);
                var parchildTop = Canvas.GetTop(childCustom);
                var parchilds = from child in childCustom.CustomItemsControl.Items.Cast<FrameworkElement>()
                    select child;
                foreach (var subChild in parchilds.ToList())
                {
                    var newEleSub = CopySegmentElement(subChild);
                    // Child names count up from the items already added, so the first child
                    // becomes C1, the next C2, and so on across both branches of this loop.
                    var subName = String.Format("C{0}", buildingItems.Items.Count + 1);

                    if (newEleSub.DataContext is AbstractSegmentModel subModel)
                    {
                        // The child's transform inside its old container supplies scale and
                        // offset; when the transform is not a MatrixTransform the code falls back
                        // to scale 1 and offset 0.
                        var sl = subChild.TransformToAncestor(childCustom) as MatrixTransform;
                        var subScaleX = sl?.Value.M11 ?? 1d;
                        var subScaleY = sl?.Value.M22 ?? 1d;
                        var subOffsetX = sl?.Value.OffsetX ?? 0d;
                        var subOffsetY = sl?.Value.OffsetY ?? 0d;
                        // Worked example: a child with ActualWidth 40 under scale 0.5 gets Width
                        // 20; at offset 20 inside a container whose canvas Left is 100, with the
                        // new container at left 50, its Left becomes 20 + 100 - 50 = 70.
                        subModel.Width = subChild.ActualWidth * subScaleX;
                        subModel.Height = subChild.ActualHeight * subScaleY;
                        subModel.Left = subOffsetX + parchildLeft - left;
                        subModel.Top = subOffsetY + parchildTop - top;
                        subModel.Name = subName ?? "";
                        // CopySegmentElement builds child models with a null parent, so Parent is
                        // pointed at the new container's model here.
                        subModel.Parent = model;
                        // Only copies whose DataContext is an AbstractSegmentModel are added; any
                        // other copy is dropped and does not advance the C-number count.
                        buildingItems.Items.Add(newEleSub);
                    }
                }
            }
            else
            {
                var newEle = CopySegmentElement(eleChild);
                // Plain selected elements keep their canvas position shifted by the container
                // origin, e.g. an element at canvas Left 120 with leftValue 50 ends at Left 70
                // inside the container.
                var childLeft = Canvas.GetLeft(eleChild) - left;
                var childTop = Canvas.GetTop(eleChild) - top;
                var childName = string.Format("C{0}", buildingItems.Items.Count + 1);
                if (newEle.DataContext is AbstractSegmentModel childModel)
                {
                    childModel.Left = childLeft;
                    childModel.Top = childTop;
                    childModel.Name = childName ?? "";
                    childModel.Parent = model;
                    buildingItems.Items.Add(newEle);
                }
            }
        }
        // UpdateLayout runs a layout pass so the new container and its children have measured
        // sizes before the caller uses them.
        customSegment?.UpdateLayout();
        return customSegment;
    }
    /// <summary>
    /// 保存LDB文件.
    /// </summary>
    public bool SaveToLdbFile(LdbFileInfo fileInfo, string path = null)
    {
        // Any exception from creating the folder or writing the file is swallowed and reported as
        // false; true means the writer returned without throwing.
        try
        {
            var ldbFileInfo = fileInfo;
            string currentPath;

            #region path

            if (path == null)
            {
                var im = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + @"\Quaneno\Q-LCD\IconDataBase";
                // CreateDirectory runs only when the folder is missing. In the file name built
                // next, ChangeExtension replaces only the last extension: a Name "Icon.v2" becomes
                // "Icon.lcd", and "Clock" becomes "Clock.lcd".
                if (!Directory.Exists(im))
                {
                    Directory.CreateDirectory(im);
                }

                // Without an explicit path, the file goes to
                // LocalAppData\Quaneno\Q-LCD\IconDataBase under the segment name with a .lcd
                // extension. The chosen path is written back into fileInfo.
                currentPath = System.IO.Path.Combine(im, System.IO.Path.ChangeExtension(ldbFileInfo.Name, ".lcd"));
                ldbFileInfo.FilePath = currentPath;
            }
            else
            {
                // An explicit path is used as given and is not written back into
                // fileInfo.FilePath.
                currentPath = path;
            }
            #endregion path

            // The writer is built from the file info and then given the target path, so
            // currentPath, not FilePath, decides where the file lands.
            var ldbFile = new LdbFileWriter(ldbFileInfo);
            ldbFile.Writer(currentPath);
            return true;
        }
        catch (Exception)
        {

        }
        return false;
    }
    /// <summary>
    /// 转换Segment为LDB文件数据.
    /// </summary>
    public LdbFileInfo ConvertToLdbInfo(CustomSegment element, IconBaseSimulatorModel simulatorModel)
    {
        // Returns null when the view's DataContext is not a CustomSegmentModel; no other check
        // runs before the conversion.
        var model = element.DataContext as CustomSegmentModel;
        if (model == null)
        {
            return null;
        }
        var name = model?.CustomUiElementName;
        // A container without a name is given one here, and the new name is stored on the model,
        // so this call changes the model as a side effect.
        if (name == null)
        {
            var newName = GetNewCustomName();
            model.CustomUiElementName = newName;
            name = newName;
        }
        // The tool version written into every file is a fixed set of literal strings and is not
        // read from the running assembly.
        var toolVersion = new ToolVersionInfo
        {
            Product = "Q-LCD",
            Major = "1",
            Minor = "13",
            Build = "0",
            Revision = "112",
            NyBuild = "220630",
            NyRevision = "00"
        };
        var items = element.CustomItemsControl.Items;
        var width = model.PanelSource.Width;
        var height = model.PanelSource.Height;
        var images = new List<ImageDataModel>();
        // Image files are collected once each: two image children holding the same ImageDataModel,
        // as List.Contains judges it, add one entry, so a shared image is stored once in the file.
        foreach (FrameworkElement tEle in items)
        {
            if (tEle is ImageSegment)
            {
                var fileModel = ((tEle as ImageSegment).DataContext as
                    ImageSegmentModel)?.IconSource;
                if (fileModel != null && !images.Contains(fileModel))
                {
                    images.Add(fileModel);
                }
            }
        }

        // All children, images included, go to the simulator model for conversion, and only the
        // Source of its result is kept as the file's segment list.
        List<FrameworkElement> frameworkElements = items.Cast<FrameworkElement>().ToList();
        var imageDatas = GetConvertToImageDats(images);
        var segmentSource = simulatorModel.ConverterToIconSimutlorInfo(frameworkElements).Source;
        return new LdbFileInfo
        {
            Name = name,
            ToolVersion = toolVersion,
            ImageDatas = imageDatas,
            SegmentSource = segmentSource,
            PanelWidth = width,
            PanelHeight = height
        };
    }
    /// <summary>
    /// 获得转换过的图片数据.
    /// </summary>
    public List<ImageData> GetConvertToImageDats(List<ImageDataModel> imageFiles)
    {
        // Each model becomes an ImageData with the same Name and Source, in input order; Source is
        // assigned as is, not rebuilt.
        return imageFiles
            .Select(imageDataModel => new ImageData
            {
                Name = imageDataModel.Name,
                Source = imageDataModel.Source
            })
            .ToList();
    }
    /// <summary>
    /// 获得新的名称.
    /// </summary>
    public String GetNewCustomName()
    {
        // Seeding from a new Guid's hash gives each call its own seed, unlike time-based seeding,
        // which repeats for calls made within one clock tick.
        var ran = new Random(Guid.NewGuid().GetHashCode());
        var time = DateTime.Now.ToString("yyyyMMddHHmmssfff");
        // Next(1, 999) excludes the upper bound, so num is 1 to 998. The {1:000} format pads it to
        // three digits, e.g. 7 becomes "007", and the result is "Custom", the 17 timestamp digits,
        // then those three digits.
        var num = ran.Next(1, 999);
        return string.Format("Custom{0}{1:000}", time, num);
    }
    /// <summary>
    /// 设置新的DataContext.
    /// </summary>
    private void SetDataContext(FrameworkElement oldElement, FrameworkElement newElement, bool useNewDataContext)
    {
        // The four kind tests run in this order; when new models are requested, a view matching
        // none of them leaves the new element's DataContext unassigned.
        if (useNewDataContext)
        {
            if (oldElement is ImageSegment)
            {
                SetImageSegmentDataContext(oldElement, newElement);
            }
            else if (oldElement is IPathSegmentControl)
            {
                SetPathSegmentDataContext(oldElement, newElement);
            }
            else if (oldElement is PathSegmentView)
            {
                SetSinglePathDataContext(oldElement, newElement);
            }
            else if (oldElement is CustomSegment)
            {
                SetCustomSegmentNewDataContext(oldElement, newElement);
            }
        }
        else
        {
            // Sharing mode: a custom segment shares its model but gets freshly built child views,
            // while any other view points at the same DataContext object, so edits through one
            // show in the other.
            if (oldElement is CustomSegment)
            {
                SetCustomSegmentoldDataContext(oldElement, newElement);
            }
            else
            {
                var oldDataContext = oldElement.DataContext;
                newElement.DataContext = oldDataContext;
            }
        }
    }

    /// <summary>
    /// Shares the container model and every child model with the old container; only the child view
    /// objects are new. Nothing happens when the old DataContext is not a CustomSegmentModel, and
    /// no children are added when the old items control is missing.
    /// </summary>
    private void SetCustomSegmentoldDataContext(FrameworkElement oldElement, FrameworkElement newElement)
    {
        var buildingItemsControl = (oldElement as CustomSegment)?.CustomItemsControl;
        var newBuildingItemsControl = (newElement as CustomSegment)?.CustomItemsControl;
        if (!(oldElement.DataContext is CustomSegmentModel))
        {
            return;
        }
        var olddataContext = oldElement.DataContext;
        newElement.DataContext = olddataContext;
        if (buildingItemsControl?.Items == null)
        {
            return;
        }
        foreach (FrameworkElement item in buildingItemsControl.Items)
        {
            // Children whose type cannot be constructed are skipped rather than failing the copy.
            var newChild = CraetSegmentElement(item.GetType());
            if (newChild != null)
            {
                var oldChildDataContext = item.DataContext;
                newChild.DataContext = oldChildDataContext;
                newBuildingItemsControl?.Items.Add(newChild);
            }
        }
    }
    /// <summary>
    /// Builds an independent container: a new CustomSegmentModel with the scalar fields and a new
    /// PanelSourceModel, then new child views whose models are copies parented to that new model.
    /// </summary>
    private void SetCustomSegmentNewDataContext(FrameworkElement oldElement, FrameworkElement newElement)
    {
        var buildingItemsControl = (oldElement as CustomSegment)?.CustomItemsControl;
        var newBuildingItemsControl = (newElement as CustomSegment)?.CustomItemsControl;
        var oldModel = oldElement.DataContext as CustomSegmentModel;
        if (oldModel == null)
        {
            return;
        }

        // Info is assigned as is. CustomUiElementName is kept, so the copy still names the same
        // template as the original.
        var model = new CustomSegmentModel
        {
            Name = oldModel.Name,
            Left = oldModel.Left,
            Top = oldModel.Top,
            Width = oldModel.Width,
            Height = oldModel.Height,

            PanelSource = new PanelSourceModel
            {
                Width = oldModel.PanelSource.Width,
                Height = oldModel.PanelSource.Height
            },
            CustomUiElementName = oldModel.CustomUiElementName,
            Info = oldModel.Info
        };
        newElement.DataContext = model;
        if (buildingItemsControl?.Items == null)
        {
            return;
        }
        // Child kinds are tested in the same order as in SetDataContext; a child matching none of
        // them is still added, but without an assigned DataContext.
        foreach (FrameworkElement item in buildingItemsControl.Items)
        {
            var newChild = CraetSegmentElement(item.GetType());
            if (newChild != null)
            {
                if (item is ImageSegment)
                {
                    SetImageSegmentDataContext(item, newChild, model);
                }
                else if (item is IPathSegmentControl)
                {
                    SetPathSegmentDataContext(item, newChild, model);
                }
                else if (item is PathSegmentView)
                {
                    SetSinglePathDataContext(item, newChild, model);
                }
                newBuildingItemsControl?.Items.Add(newChild);
            }
        }
    }

    /// <summary>
    /// Copies the old image model with the given parent and binds the copy to the new view; a null
    /// parent marks a top-level copy.
    /// </summary>
    private void SetImageSegmentDataContext(FrameworkElement oldElement, FrameworkElement newElement, AbstractSegmentModel parent = null)
    {
        var oldModel = oldElement.DataContext as ImageSegmentModel;
        var model = CopyImageDataContext(oldModel, parent);
        newElement.DataContext = model;
    }
    private void SetSinglePathDataContext(FrameworkElement oldElement, FrameworkElement newElement, AbstractSegmentModel parent = null)
    {
        var oldModel = oldElement.DataContext as PathSegmentModel;
        var model = CopyPathSegmentDataContext(oldModel, parent);
        newElement.DataContext = model;
    }

    /// <summary>
    /// Picks the copier by the model's runtime type; a model that is none of the three leaves the
    /// new view's DataContext null.
    /// </summary>
    private void SetPathSegmentDataContext(FrameworkElement oldElement, FrameworkElement newElement, AbstractSegmentModel parent = null)
    {
        var oldDataContext = oldElement.DataContext;
        AbstractSegmentModel model = null;
        if (oldDataContext is MuiltPathSegmentModel)
        {
            model = CopyMuiltPathDataContext((MuiltPathSegmentModel)oldDataContext, parent);
        }
        else if (oldDataContext is MatrixSegmentModel)
        {
            model = CopyMartixDataContext((MatrixSegmentModel)oldDataContext, parent);
        }
        else if (oldDataContext is UserSegmentModel)
        {
            model = CopyUserSegmentDataContext((UserSegmentModel)oldDataContext, parent);
        }
        newElement.DataContext = model;
    }

    /// <summary>
    /// 复制图片数据.
    /// </summary>
    private ImageSegmentModel CopyImageDataContext(ImageSegmentModel oldModel, AbstractSegmentModel parent = null)
    {
        // Field-by-field copy. IconSource and SelectedColor are assigned as is, so the copy refers
        // to the same image and brush objects; ComSegModel is not carried over.
        return new ImageSegmentModel
        {
            Width = oldModel.Width,
            Height = oldModel.Height,
            Name = oldModel.Name,
            Left = oldModel.Left,
            Top = oldModel.Top,
            IconSource = oldModel.IconSource,
            SelectedColor = oldModel.SelectedColor,
            Parent = parent
        };
    }
    /// <summary>
    /// 复制多段已知数据.
    /// </summary>
    private MuiltPathSegmentModel CopyMuiltPathDataContext(MuiltPathSegmentModel oldModel, AbstractSegmentModel parent = null)
    {
        // PathCount and UiElementType go through the constructor, so the copy has the same number
        // of paths and the same view type; beyond that only position, size, name and parent are
        // set.
        return new MuiltPathSegmentModel(oldModel.PathCount, oldModel.UiElementType)
        {
            Left = oldModel.Left,
            Top = oldModel.Top,
            Name = oldModel.Name,
            Width = oldModel.Width,
            Height = oldModel.Height,
            Parent = parent
        };
    }
    /// <summary>
    /// 复制矩阵数据.
    /// </summary>
    private MatrixSegmentModel CopyMartixDataContext(MatrixSegmentModel oldModel, AbstractSegmentModel parent = null)
    {
        // Colours and wiring are not copied for matrices. The copy starts with the
        // constructor's defaults for these.
        return new MatrixSegmentModel
        {
            Left = oldModel.Left,
            Top = oldModel.Top,
            RowCount = oldModel.RowCount,
            ColumnCount = oldModel.ColumnCount,
            Height = oldModel.Height,
            Width = oldModel.Width,
            Name = oldModel.Name,
            Parent = parent
        };
    }
    /// <summary>
    /// 复制自定义矩阵数据.
    /// </summary>
    private UserSegmentModel CopyUserSegmentDataContext(UserSegmentModel oldModel, AbstractSegmentModel parent = null)
    {
        // Only children that are PathSegmentModel are copied, each parented to the new container
        // model. PanelSource is rebuilt when present and stays null otherwise.
        var newModel = new UserSegmentModel();
        var pathes = oldModel.Segments;
        var panelSource = oldModel.PanelSource;
        foreach (var path in pathes)
        {
            if (path is PathSegmentModel)
            {
                var single = path as PathSegmentModel;
                var newSingle = CopyPathSegmentDataContext(single, newModel);
                newModel.Segments.Add(newSingle);
            }
        }
        newModel.PanelSource = panelSource == null
            ? null
            : new PanelSourceModel { Width = panelSource.Width, Height = panelSource.Height };
        newModel.Name = oldModel.Name;
        newModel.Left = oldModel.Left;
        newModel.Top = oldModel.Top;
        newModel.Width = oldModel.Width;
        newModel.Height = oldModel.Height;
        newModel.Parent = parent;
        return newModel;
    }

    /// <summary>
    /// 复制单体数据.
    /// </summary>
    private PathSegmentModel CopyPathSegmentDataContext(PathSegmentModel oldModel, AbstractSegmentModel parent = null)
    {
        // oldModel.Source must be non-null. PathGeometry is cloned, so the copy's geometry can
        // change without touching the original; the outer model's colour and ComSegModel are not
        // set here.
        return new PathSegmentModel
        {
            Source = new PathSourceModel
            {
                PathGeometry = oldModel.Source.PathGeometry.Clone(),
                Left = oldModel.Source.Left,
                Top = oldModel.Source.Top,
                Width = oldModel.Source.Width,
                Height = oldModel.Source.Height,
                Name = oldModel.Source.Name
            },
            Height = oldModel.Height,
            Width = oldModel.Width,
            Left = oldModel.Left,
            Top = oldModel.Top,
            Name = oldModel.Name,
            Parent = parent
        };
    }

    /// <summary>
    /// 转换为仿真数据.
    /// </summary>
    public AbstractIconSimutlorData ConvertToIconSimutlorData(FrameworkElement data)
    {
        // Null gives null. The kind tests run in order, and IPathSegmentControl comes before
        // PathSegmentView, so a view that is both is converted as a multi-path control; views of
        // any other type give null.
        if (data == null)
        {
            return null;
        }

        AbstractIconSimutlorData source = null;
        if (data is ImageSegment)
        {
            source = ImageSegementConvertSimutlorData(data);
        }
        else if (data is IPathSegmentControl)
        {
            source = PathSegmentConvertSimutlorData(data);
        }
        else if (data is PathSegmentView)
        {
            source = PathSegementDataConvertSimutlorData(data);
        }
        else if (data is CustomSegment)
        {
            source = CustomSegmentConvertSimutlorData(data);
        }
        return source;
    }

    /// <summary>
    /// Builds one CustomSegmentData holding the container's placement, panel size and template name
    /// (CustomName), then converts each child; children of other kinds are left out.
    /// </summary>
    private AbstractIconSimutlorData CustomSegmentConvertSimutlorData(FrameworkElement element)
    {
        var customElement = element as CustomSegment;
        var model = element.DataContext as CustomSegmentModel;
        // A container whose DataContext is not a CustomSegmentModel converts to null.
        if (model == null)
        {
            return null;
        }
        var data = new CustomSegmentData
        {
            CustomName = model.CustomUiElementName,
            CoordinateX = model.Left,
            CoordinateY = model.Top,
            Name = model.Name,
            Width = model.Width,
            Height = model.Height,
            PanelWidth = model.PanelSource.Width,
            PanelHeight = model.PanelSource.Height,
            Childs = new List<IIconSimutlorData>()
        };
        // Here PathSegmentView is tested before IPathSegmentControl, the reverse of
        // ConvertToIconSimutlorData. The image and single-path converters throw on a wrong
        // DataContext, so such a child aborts the whole conversion rather than being skipped.
        foreach (FrameworkElement childEle in customElement.CustomItemsControl.Items)
        {
            if (childEle is ImageSegment)
            {
                var image = ImageSegementConvertSimutlorData(childEle);
                if (image != null)
                {
                    data.Childs.Add(image);
                }
            }
            else if (childEle is PathSegmentView)
            {
                var path = PathSegementDataConvertSimutlorData(childEle);
                if (path != null)
                {
                    data.Childs.Add(path);
                }
            }
            else if (childEle is IPathSegmentControl)
            {
                var segment = PathSegmentConvertSimutlorData(childEle);
                if (segment != null)
                {
                    data.Childs.Add(segment);
                }
            }
        }
        return data;
    }

    private AbstractIconSimutlorData ImageSegementConvertSimutlorData(FrameworkElement data)
    {
        // A view whose DataContext is not an ImageSegmentModel throws instead of returning null.
        if (!(data.DataContext is ImageSegmentModel model))
        {
            throw new Exception("{DataContext is null!}");
        }
        // SourceName is the image file's name, which GetImageDataModel later matches to find the
        // ImageDataModel again on load.
        var source = new ImageSegmentData
        {
            SourceName = model.IconSource.Name,
            CoordinateX = model.Left,
            CoordinateY = model.Top,
            Name = model.Name,
            Width = model.Width,
            Height = model.Height,
            StepMappingCollection = new List<IconStep>()
        };
        var imageColor = model.SelectedColor;
        var brushconverter = new BrushConverter();
        // BrushConverter writes the brush as text; for a SolidColorBrush this is its #AARRGGBB
        // form, e.g. opaque red gives "#FFFF0000", which ConvertFromString reads back on load.
        var convertColor = brushconverter.ConvertToString(imageColor);
        int? comIndex = null;
        int? segIndex = null;
        // Without a ComSegModel both indices stay null, and loading then binds no table entry to
        // this segment.
        if (model.ComSegModel != null)
        {
            comIndex = model.ComSegModel.ComIndex;
            segIndex = model.ComSegModel.SegIndex;
        }
        // An image has exactly one step, named after the segment itself.
        var step = new IconStep
        {
            SourceName = model.Name,
            ComIndex = comIndex,
            SegIndex = segIndex,
            DisplayColor = convertColor
        };
        source.StepMappingCollection.Add(step);
        if (source.StepMappingCollection.Count <= 0)
        {
            throw new Exception("SegmentGroup item error!");
        }
        return source;
    }

    private AbstractIconSimutlorData PathSegementDataConvertSimutlorData(FrameworkElement data)
    {
        if (!(data.DataContext is PathSegmentModel model))
        {
            throw new Exception("{DataContext is null!}");
        }
        // PathData is written with InvariantCulture, so numbers use '.' as the decimal separator
        // whatever the UI culture; Geometry.Parse in ConverToSinglePathSegment reads this text
        // back.
        var source = new PathSegmentData
        {
            CoordinateX = model.Left,
            CoordinateY = model.Top,
            Name = model.Name,
            Width = model.Width,
            Height = model.Height,
            PathData = model.PathGeometry.ToString(CultureInfo.InvariantCulture),
            PathName = model.PathName,
            StepMappingCollection = new List<IconStep>()
        };
        var imageColor = model.SelectedColor;
        var brushconverter = new BrushConverter();
        var convertColor = brushconverter.ConvertToString(imageColor);
        int? comIndex = null;
        int? segIndex = null;
        if (model.ComSegModel != null)
        {
            comIndex = model.ComSegModel.ComIndex;
            segIndex = model.ComSegModel.SegIndex;
        }
        var step = new IconStep
        {
            SourceName = model.Name,
            ComIndex = comIndex,
            SegIndex = segIndex,
            DisplayColor = convertColor
        };
        source.StepMappingCollection.Add(step);
        if (source.StepMappingCollection.Count <= 0)
        {
            throw new Exception("SegmentGroup item error!");
        }
        return source;
    }

    /// <summary>
    /// Works in stages. It picks the data type from the view type and adds kind-specific fields:
    /// matrix size, user child paths and digit spacing. It then copies placement from the model and
    /// adds one step per lit part.
    /// </summary>
    private AbstractIconSimutlorData PathSegmentConvertSimutlorData(FrameworkElement segment)
    {
        var source = CreatPathSegmentData(segment);
        var sourceDataContext = segment.DataContext as AbstractSegmentModel;
        // Each kind block tests both the model and the data type, so the extra fields are set only
        // when the view and the model agree.
        if (sourceDataContext is MatrixSegmentModel)
        {
            // Row and column counts travel with matrix data, and ConvertToPathSegment copies them
            // back into RowCount and ColumnCount.
            var model = sourceDataContext as MatrixSegmentModel;
            var sData = source as MatrixSegmentData;
            if (sData != null)
            {
                sData.Column = model.ColumnCount;
                sData.Row = model.RowCount;
            }
        }

        if (sourceDataContext is UserSegmentModel)
        {
            var model = sourceDataContext as UserSegmentModel;
            var sData = source as UserSegmentData;
            if (sData != null)
            {
                // User children are written from their Source, not from the child model's own Left
                // and Top; ConvertToUserSegment rebuilds Source from these values.
                foreach (var path in model.Segments)
                {
                    if (path is PathSegmentModel model1)
                    {
                        var soucrce = model1.Source;
                        var path2 = new PathSegmentData
                        {
                            Width = soucrce.Width,
                            Height = soucrce.Height,
                            CoordinateX = soucrce.Left,
                            CoordinateY = soucrce.Top,
                            Name = soucrce.Name,
                            PathData =
                                soucrce.PathGeometry.ToString(CultureInfo
                                    .InvariantCulture)
                        };
                        sData.PathSegments.Add(path2);
                    }
                }
            }
        }

        // Digit-style data gets the model's SegmentInterval. A null source fails all these type
        // tests, so the null check below can safely come after them.
        if (source is INumberSegmentData)
        {
            var f = source as INumberSegmentData;
            if (sourceDataContext is MuiltPathSegmentModel)
            {
                var m = sourceDataContext as MuiltPathSegmentModel;
                f.SetSegmentInterval(m.SegmentInterval);
            }
        }
        if (source == null)
        {
            return null;
        }

        if (sourceDataContext == null)
        {
            return null;
        }
        // Placement and name come from the model, and the step list starts as a new empty list.
        source.CoordinateX = sourceDataContext.Left;
        source.CoordinateY = sourceDataContext.Top;
        source.Height = sourceDataContext.Height;
        source.Width = sourceDataContext.Width;
        source.Name = sourceDataContext.Name;
        source.StepMappingCollection = new List<IconStep>();
        // User segments take steps from their child models, each named by the child's Name, and
        // report the PanelSource size in place of the model size set above.
        if (segment is UserSegment)
        {
            if (sourceDataContext is UserSegmentModel userModel)
            {
                var childs = userModel.Segments.ToList();
                foreach (var child in childs)
                {
                    if (child is PathSegmentModel childModel)
                    {
                        var color = childModel.SelectedColor;
                        var brushconverter = new BrushConverter();
                        var convertColor = brushconverter.ConvertToString(color);
                        int? comIndex = null;
                        int? segIndex = null;
                        if (childModel.ComSegModel != null)
                        {
                            segIndex = childModel.ComSegModel.SegIndex;
                            comIndex = childModel.ComSegModel.ComIndex;
                        }

                        var step = new IconStep
                        {
                            SourceName = child.Name,
                            ComIndex = comIndex,
                            SegIndex = segIndex,
                            DisplayColor = convertColor,
                        };
                        source.StepMappingCollection.Add(step);
                    }
                }
                source.Height = userModel.PanelSource.Height;
                source.Width = userModel.PanelSource.Width;
            }
        }
        else
        {
            IEnumerable<Path> paths;
            // Other controls take one step per logical Path child. Matrix paths sort by Uid and
            // others by Name, both as strings, so Uids "1", "2", "10" come out as "1", "10", "2".
            if (segment is MatrixSegment)
            {
                paths = from children in
                            segment.FindLogicalChildren<Path>()
                        orderby children.Uid
                        select children;
            }
            else
            {
                paths = from children in
                            segment.FindLogicalChildren<Path>()
                        orderby children.Name
                        select children;
            }
            foreach (var children in paths)
            {
                // Paths whose DataContext is not a PathSegmentModel add no step. Each step is
                // named after its Path, and GetPathDataContext maps that name back to a part on
                // load.
                if (children.DataContext is PathSegmentModel model)
                {
                    var brush = model.SelectedColor;
                    var brushconverter = new BrushConverter();
                    var convertColor = brushconverter.ConvertToString(brush);
                    int? comIndex = null;
                    int? segIndex = null;
                    if (model.ComSegModel != null)
                    {
                        segIndex = model.ComSegModel.SegIndex;
                        comIndex = model.ComSegModel.ComIndex;
                    }

                    var step = new IconStep
                    {
                        SourceName = children.Name,
                        ComIndex = comIndex,
                        SegIndex = segIndex,
                        DisplayColor = convertColor,
                    };
                    source.StepMappingCollection.Add(step);
                }
            }
        }
        // A control that yields no steps throws, so every path segment converted here carries at
        // least one step.
        if (source.StepMappingCollection.Count <= 0)
        {
            throw new Exception("SegmentGroup item error!");
        }
        return source;
    }

    /// <summary>
    /// Maps a control class to a fresh, empty data object of the matching type; unknown controls
    /// give null, which PathSegmentConvertSimutlorData turns into a null result.
    /// </summary>
    private AbstractIconSimutlorData CreatPathSegmentData(FrameworkElement segment)
    {
        AbstractIconSimutlorData source = null;
        if (segment is SixSegment)
        {
            source = new SixSegmentData();

        }
        else if (segment is SixDotSegment)
        {
            source = new SixDotSegmentData();
        }
        if (segment is SevenSegment)
        {
            source = new SevenSegmentData();
        }
        else if (segment is SevenDotSegment)
        {
            source = new SevenDotSegmentData();
        }
        else if (segment is FourteenSegment)
        {
            source = new FourteenSegmentData();
        }
        else if (segment is FourteenDotSegment)
        {
            source = new FourteenDotSegmentData();
        }
        else if (segment is FiveSegmentBattery)
        {
            source = new FiveSegmentBatteryData();
        }
        else if (segment is ThreeSegmentSound)
        {
            source = new ThreeSegmentSoundData();
        }
        else if (segment is MatrixSegment)
        {
            source = new MatrixSegmentData();
        }
        else if (segment is UserSegment)
        {
            source = new UserSegmentData();
        }

        return source;
    }
    /// <summary>
    /// Rebuilds an image view from simulator data. The image file must be found by name in images
    /// or the result is null; the model then takes placement from the data, and colour and table
    /// binding from its steps.
    /// </summary>
    public FrameworkElement ConverToImageSegment(IIconSimutlorData source,
       IList<ImageDataModel> images, IList<IconComSegSentenceModel> comSegTable)
    {
        // GetImageDataModel also returns null when source is not ImageSegmentData.
        var file = GetImageDataModel(source, images);
        if (file == null)
        {
            return null;
        }
        if (!(CreatSegmentModel(source) is ImageSegmentModel model))
        {
            return null;
        }
        model.Name = source.Name;
        model.Width = source.Width;
        model.Height = source.Height;
        model.Left = source.CoordinateX;
        model.Top = source.CoordinateY;
        model.IconSource = file;
        SetImageColorAndComSegModel(model, source, comSegTable);
        var element = CreatSegmentElement(source);
        element.DataContext = model;
        return element;
    }

    private void SetImageColorAndComSegModel(ImageSegmentModel model, IIconSimutlorData source,
        IList<IconComSegSentenceModel> comSegTable, String parentName = null)
    {
        // Only the last step in the mapping counts, because the loop keeps overwriting the indices
        // and the colour. A null mapping returns early and leaves colour and binding untouched.
        int? comIndex = null;
        int? segIndex = null;
        var color = string.Empty;
        var mapping = source.MappingCollection;
        if (mapping == null)
        {
            return;
        }
        foreach (IconStep step in mapping)
        {
            comIndex = step.ComIndex;
            segIndex = step.SegIndex;
            color = step.DisplayColor;
        }
        var brushconverter = new BrushConverter();

        var brush = brushconverter.ConvertFromString(color) as SolidColorBrush;
        IconComSegStepModel comSegModel = null;
        // The table entry is comSegTable[comIndex].Sentence[segIndex], e.g. com 2 and seg 5 select
        // the sixth entry of row 2, which is then marked as used.
        if (comIndex != null && segIndex != null && comSegTable != null)
        {
            comSegModel = comSegTable[(int)comIndex].Sentence[(int)segIndex];
            comSegModel.IsUsed = true;
        }
        model.SelectedColor = brush;
        model.ComSegModel = comSegModel;
        // The entry records who uses it: the bare element name at top level, or parent and element
        // joined by "_" inside a custom segment, e.g. "Custom1_C3".
        if (String.IsNullOrEmpty(parentName))
        {
            model.ComSegModel?.UsedElementName.Add(source.Name ?? "");
        }
        else
        {
            model.ComSegModel?.UsedElementName.Add(parentName + "_" + source.Name);
        }
    }
    /// <summary>
    /// Only PathSegmentData is accepted. The geometry text is parsed back with Geometry.Parse,
    /// which throws on malformed data.
    /// </summary>
    public FrameworkElement ConverToSinglePathSegment(IIconSimutlorData source,
        IList<IconComSegSentenceModel> comSegTable)
    {
        if (!(source is PathSegmentData))
        {
            return null;
        }
        var sdata = source as PathSegmentData;
        if (!(CreatSegmentModel(source) is PathSegmentModel model))
        {
            return null;
        }
        model.Name = source.Name;
        model.Width = source.Width;
        model.Height = source.Height;
        model.Left = source.CoordinateX;
        model.Top = source.CoordinateY;
        model.PathGeometry = Geometry.Parse(sdata.PathData);
        model.PathName = sdata.PathName;
        SetSinglePathColorAndComSegModel(model, source, comSegTable);
        var element = CreatSegmentElement(source);
        element.DataContext = model;
        return element;
    }

    private void SetSinglePathColorAndComSegModel(PathSegmentModel model,IIconSimutlorData source,
        IList<IconComSegSentenceModel> comSegTable, String parentName = null)
    {
        // Same last-step rule and table binding as for images, applied to a single path model.
        int? comIndex = null;
        int? segIndex = null;
        var color = string.Empty;
        var mapping = source.MappingCollection;
        if (mapping == null)
        {
            return;
        }
        foreach (IconStep step in mapping)
        {
            comIndex = step.ComIndex;
            segIndex = step.SegIndex;
            color = step.DisplayColor;
        }
        var brushconverter = new BrushConverter();
        var brush = brushconverter.ConvertFromString(color) as SolidColorBrush;
        IconComSegStepModel comSegModel = null;
        if (comIndex != null && segIndex != null && comSegTable != null)
        {
            comSegModel = comSegTable[(int)comIndex].Sentence[(int)segIndex];
            comSegModel.IsUsed = true;
        }
        model.SelectedColor = brush;
        model.ComSegModel = comSegModel;
        if (String.IsNullOrEmpty(parentName))
        {
            model.ComSegModel?.UsedElementName.Add(source.Name ?? "");
        }
        else
        {
            model.ComSegModel?.UsedElementName.Add(parentName + "_" + source.Name);
        }
    }
    /// <summary>
    /// Handles the multi-path and matrix kinds. The matrix test runs first, so matrix data never
    /// takes the digit branch here.
    /// </summary>
    public FrameworkElement ConvertToPathSegment(IIconSimutlorData source, IList<IconComSegSentenceModel> comSegTable)
    {
        var model = CreatSegmentModel(source);
        if (model == null)
        {
            return null;
        }

        if (source is MatrixSegmentData)
        {
            var s = model as MatrixSegmentModel;
            var d = source as MatrixSegmentData;
            if (s != null)
            {
                s.RowCount = d.Row;
                s.ColumnCount = d.Column;
            }
        }
        else if (source is INumberSegmentData)
        {
            var s = model as MuiltPathSegmentModel;
            var d = source as INumberSegmentData;
            if (s != null)
            {
                s.SegmentInterval = d.GetSegmentInterval();
            }
        }

        model.Name = source.Name;
        model.Left = source.CoordinateX;
        model.Top = source.CoordinateY;
        model.Height = source.Height;
        model.Width = source.Width;
        FrameworkElement segment = CreatSegmentElement(source);
        // DataContext must be set before SetPathColorAndComSegModel, which reads the model back
        // from element.DataContext to find each part. CreatSegmentModel and CreatSegmentElement
        // test the same thirteen data types.
        segment.DataContext = model;
        SetPathColorAndComSegModel(segment, source, comSegTable);
        return segment;
    }

    /// <summary>
    /// Rebuilds a user segment. Each child PathSegmentData becomes a PathSegmentModel whose Source
    /// holds its placement and parsed geometry, and PanelSource takes the data's own size, matching
    /// how PathSegmentConvertSimutlorData wrote it.
    /// </summary>
    public FrameworkElement ConvertToUserSegment(IIconSimutlorData source, IList<IconComSegSentenceModel> comSegTable)
    {
        var model = CreatSegmentModel(source);
        if (model == null)
        {
            return null;
        }
        model.Name = source.Name;
        model.Left = source.CoordinateX;
        model.Top = source.CoordinateY;
        model.Height = source.Height;
        model.Width = source.Width;
        if (source is UserSegmentData)
        {
            var newModel = model as UserSegmentModel;
            var pathes = (source as UserSegmentData).PathSegments;
            foreach (var path in pathes)
            {
                // Each child's placement goes into Source rather than onto the child model itself.
                if (CreatSegmentModel(path) is PathSegmentModel mod)
                {
                    mod.Source = new PathSourceModel
                    {
                        Name = path.Name,
                        Left = path.CoordinateX,
                        Top = path.CoordinateY,
                        Height = path.Height,
                        Width = path.Width,
                        PathGeometry = Geometry.Parse(path.PathData)
                    };
                    newModel.Segments.Add(mod);
                }
            }
            newModel.PanelSource = new PanelSourceModel
            {
                Width = source.Width,
                Height = source.Height
            };
        }

        FrameworkElement segment = CreatSegmentElement(source);
        segment.DataContext = model;
        SetPathColorAndComSegModel(segment, source, comSegTable);
        return segment;
    }
    /// <summary>
    /// Unlike the image and single-path helpers, every step counts here. Each step names one part
    /// (SourceName), which GetPathDataContext resolves inside the control's model; steps whose part
    /// is not found are skipped.
    /// </summary>
    private void SetPathColorAndComSegModel(FrameworkElement element, IIconSimutlorData source,
        IList<IconComSegSentenceModel> comSegTable, String parentName = null)
    {
        var steps = source.MappingCollection;
        if (steps == null)
        {
            return;
        }
        var dataContext = element.DataContext as AbstractSegmentModel;
        foreach (IconStep step in steps)
        {
            var comIndex = step.ComIndex;
            var segIndex = step.SegIndex;
            var sourceName = step.SourceName;
            var convertColor = step.DisplayColor;
            var model = GetPathDataContext(dataContext, sourceName);
            if (model != null)
            {
                var brushconverter = new BrushConverter();
                var brush = brushconverter.ConvertFromString(convertColor) as SolidColorBrush;
                IconComSegStepModel comSegModel = null;
                if (comIndex != null && segIndex != null && comSegTable != null)
                {
                    comSegModel = comSegTable[(int)comIndex].Sentence[(int)segIndex];
                    comSegModel.IsUsed = true;
                }
                model.ComSegModel = comSegModel;
                model.SelectedColor = brush;
                if (String.IsNullOrEmpty(parentName))
                {
                    // Usage names get one more level when nested: a digit "D1" records "D1_a" for
                    // part a at top level, and "Custom1_D1_a" inside "Custom1".
                    model.ComSegModel?.UsedElementName.Add(source.Name + "_" + sourceName);
                }
                else
                {
                    model.ComSegModel?.UsedElementName.Add(parentName + "_" + source.Name + "_" + sourceName);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds a custom segment from a template. The container named by CustomName is looked up
    /// first among customs, then in dataBase.Items. It is then copied with new models, placed from
    /// the data, and its children are recoloured by name.
    /// </summary>
    public FrameworkElement ConvertToCustomSegment(IIconSimutlorData source,
        IList<IconComSegSentenceModel> comSegTable, IconSegmentDataBaseModel dataBase, List<FrameworkElement> customs)
    {
        var collectSource = dataBase.Items;
        if (!(source is CustomSegmentData data))
        {
            return null;
        }
        FrameworkElement es = null;
        foreach (FrameworkElement ele in customs)
        {
            if (ele is CustomSegment)
            {
                if (ele.Name == data.CustomName)
                {
                    es = ele;
                    break;
                }
            }
        }
        // When neither list holds the template, es stays null and CopySegmentElement returns null,
        // so the method ends with null below.
        if (es == null)
        {
            es = GetCustomSegment(source, collectSource);
        }
        // Copying with new models leaves the template's own models untouched while colours and
        // table bindings go onto this instance.
        var newElement = CopySegmentElement(es);
        if (!(newElement is CustomSegment customelement))
        {
            return null;
        }
        if (!(customelement.DataContext is CustomSegmentModel model))
        {
            return null;
        }

        model.Name = source.Name;
        model.Left = source.CoordinateX;
        model.Top = source.CoordinateY;
        model.Width = source.Width;
        model.Height = source.Height;
        var chi = data.Childs;
        var buildCollector = customelement.CustomItemsControl.Items;
        foreach (var child in chi)
        {
            FrameworkElement newChild = null;
            // Children are matched by model Name. If several share a name, the last one in the
            // items list is used; data children with no match are ignored.
            foreach (FrameworkElement scourse in buildCollector)
            {
                if (scourse.DataContext is AbstractSegmentModel smodel)
                {
                    if (smodel.Name == child.Name)
                    {
                        newChild = scourse;
                    }
                }
            }
            // Only image, single-path and multi-path children are recoloured; any other matched
            // child keeps what it got from the template.
            if (newChild != null)
            {
                if (newChild is ImageSegment)
                {
                    // Passing the instance name as parentName ties each usage name to this placed
                    // container.
                    SetImageColorAndComSegModel(newChild.DataContext as ImageSegmentModel, child, comSegTable, model.Name);
                }
                if (newChild is PathSegmentView)
                {
                    SetSinglePathColorAndComSegModel(newChild.DataContext as PathSegmentModel, child, comSegTable, model.Name);
                }
                else if (newChild is IPathSegmentControl)
                {
                    SetPathColorAndComSegModel(newChild, child, comSegTable, model.Name);
                }

            }
        }
        return customelement;
    }

    /// <summary>
    /// Maps a data type to a view class. The tests run in this order, the first match wins, and
    /// unknown data gives null.
    /// </summary>
    private FrameworkElement CreatSegmentElement(IIconSimutlorData iconSimutlorData)
    {
        FrameworkElement element = null;
        if (iconSimutlorData is SevenSegmentData)
        {
            element = new SevenSegment();
        }
        else if (iconSimutlorData is SevenDotSegmentData)
        {
            element = new SevenDotSegment();
        }
        else if (iconSimutlorData is SixDotSegmentData)
        {
            element = new SixDotSegment();
        }
        else if (iconSimutlorData is SixSegmentData)
        {
            element = new SixSegment();
        }
        else if (iconSimutlorData is ImageSegmentData)
        {
            element = new ImageSegment();
        }
        else if (iconSimutlorData is FourteenSegmentData)
        {
            element = new FourteenSegment();
        }
        else if (iconSimutlorData is FourteenDotSegmentData)
        {
            element = new FourteenDotSegment();
        }
        else if (iconSimutlorData is FiveSegmentBatteryData)
        {
            element = new FiveSegmentBattery();
        }
        else if (iconSimutlorData is ThreeSegmentSoundData)
        {
            element = new ThreeSegmentSound();
        }
        else if (iconSimutlorData is MatrixSegmentData)
        {
            element = new MatrixSegment();
        }
        else if (iconSimutlorData is CustomSegmentData)
        {
            element = new CustomSegment();
        }
        else if (iconSimutlorData is UserSegmentData)
        {
            element = new UserSegment();
        }
        else if (iconSimutlorData is PathSegmentData)
        {
            element = new PathSegmentView();
        }
        return element;
    }
    /// <summary>
    /// The number passed with each multi-path type is its path count, e.g. 8 for SevenDotSegment,
    /// matching the eight letters a to h that GetSevenSegmentPathIndex maps, and 15 for
    /// FourteenDotSegment.
    /// </summary>
    private AbstractSegmentModel CreatSegmentModel(IIconSimutlorData iconSimutlorData)
    {
        AbstractSegmentModel model = null;
        if (iconSimutlorData is SevenDotSegmentData)
        {
            model = new MuiltPathSegmentModel(8, typeof(SevenDotSegment));
        }
        else if (iconSimutlorData is SevenSegmentData)
        {
            model = new MuiltPathSegmentModel(7, typeof(SevenSegment));
        }
        else if (iconSimutlorData is SixSegmentData)
        {
            model = new MuiltPathSegmentModel(6, typeof(SixSegment));
        }
        else if (iconSimutlorData is SixDotSegmentData)
        {
            model = new MuiltPathSegmentModel(7, typeof(SixDotSegment));
        }
        else if (iconSimutlorData is ImageSegmentData)
        {
            model = new ImageSegmentModel();
        }
        else if (iconSimutlorData is FourteenSegmentData)
        {
            model = new MuiltPathSegmentModel(14, typeof(FourteenSegment));
        }
        else if (iconSimutlorData is FourteenDotSegmentData)
        {
            model = new MuiltPathSegmentModel(15, typeof(FourteenDotSegment));
        }
        else if (iconSimutlorData is FiveSegmentBatteryData)
        {
            model = new MuiltPathSegmentModel(5, typeof(FiveSegmentBattery));
        }
        else if (iconSimutlorData is ThreeSegmentSoundData)
        {
            model = new MuiltPathSegmentModel(3, typeof(ThreeSegmentSound));
        }
        else if (iconSimutlorData is MatrixSegmentData)
        {
            model = new MatrixSegmentModel();
        }
        else if (iconSimutlorData is CustomSegmentData)
        {
            model = new CustomSegmentModel();
        }
        else if (iconSimutlorData is UserSegmentData)
        {
            model = new UserSegmentModel();
        }
        else if (iconSimutlorData is PathSegmentData)
        {
            model = new PathSegmentModel();
        }
        return model;
    }

    /// <summary>
    /// Scans all images without stopping, so when names repeat the last match is returned. The
    /// result is null when nothing matches or when source is not image data.
    /// </summary>
    private ImageDataModel GetImageDataModel(IIconSimutlorData source, IEnumerable<ImageDataModel> images)
    {
        if (!(source is ImageSegmentData isdata))
        {
            return null;
        }
        ImageDataModel file = null;
        foreach (ImageDataModel im in images)
        {
            if (im.Name == isdata?.SourceName)
            {
                file = im;
            }
        }
        return file;
    }
    /// <summary>
    /// Returns the first CustomSegment whose Name equals the data's CustomName, or null.
    /// </summary>
    private FrameworkElement GetCustomSegment(IIconSimutlorData source, IEnumerable<FrameworkElement> elements)
    {
        CustomSegment collect = null;
        if (!(source is CustomSegmentData sdata))
        {
            return null;
        }
        foreach (FrameworkElement col in elements)
        {
            if (col is CustomSegment)
            {
                if (col.Name == sdata.CustomName)
                {
                    collect = col as CustomSegment;
                    break;
                }
            }
        }
        return collect;
    }

    /// <summary>
    /// Any construction failure yields null, including a null type or a type without a
    /// parameterless constructor.
    /// </summary>
    private FrameworkElement CraetSegmentElement(Type type)
    {
        try
        {
            return (FrameworkElement)Activator.CreateInstance(type);
        }
        catch (Exception)
        {
            return null;
        }
    }
    /// <summary>
    /// Resolves a step's part name to the path model inside a control. Multi-path models map the
    /// letter to an index whose string form is the dictionary key, e.g. "g2" on a fourteen-segment
    /// control gives 7 and key "7". Matrix models match by path Name. An exception or an unknown
    /// name gives null.
    /// </summary>
    public PathSegmentModel GetPathDataContext(AbstractSegmentModel model, string pathName)
    {
        if (model is MuiltPathSegmentModel)
        {
            try
            {
                var mModel = model as MuiltPathSegmentModel;
                int? pathIndex;
                // The fourteen-segment letter set applies to both fourteen-segment views; every
                // other multi-path view uses the a to h set.
                if (mModel.UiElementType == typeof(FourteenDotSegment) ||
                    mModel.UiElementType == typeof(FourteenSegment))
                {
                    pathIndex = GetFourteenSegmentPathIndex(pathName);
                }
                else
                {
                    pathIndex = GetSevenSegmentPathIndex(pathName);
                }

                if (pathIndex == null)
                {
                    return null;
                }
                var parms = pathIndex.ToString();
                // ContainsKey guards the indexer, so an index with no path model gives null
                // instead of throwing.
                return !mModel.PathModels.ContainsKey(parms) ? null : mModel.PathModels[parms];
            }
            catch (Exception)
            {
                return null;
            }
        }
        if (model is MatrixSegmentModel)
        {
            try
            {
                var mModel = model as MatrixSegmentModel;
                // The first path whose Name equals the part name wins.
                foreach (var item in mModel.PathModels)
                {
                    if (item.Value.Name == pathName)
                    {
                        return item.Value;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        return null;
    }

    private int? GetSevenSegmentPathIndex(string pathName)
    {
        // Matching ignores case through ToLower, so "A" and "a" both give 0; names outside a to h
        // give null.
        switch (pathName.ToLower())
        {
            case "a":
                return 0;
            case "b":
                return 1;
            case "c":
                return 2;
            case "d":
                return 3;
            case "e":
                return 4;
            case "f":
                return 5;
            case "g":
                return 6;
            case "h":
                return 7;
        }
        return null;
    }
    private int? GetFourteenSegmentPathIndex(string pathName)
    {
        // Letters a to f keep the same indices as the seven-segment set, the middle bar splits
        // into g1 and g2 (6 and 7), and h to n follow as 8 to 14.
        switch (pathName.ToLower())
        {
            case "a":
                return 0;
            case "b":
                return 1;
            case "c":
                return 2;
            case "d":
                return 3;
            case "e":
                return 4;
            case "f":
                return 5;
            case "g1":
                return 6;
            case "g2":
                return 7;
            case "h":
                return 8;
            case "i":
                return 9;
            case "j":
                return 10;
            case "k":
                return 11;
            case "l":
                return 12;
            case "m":
                return 13;
            case "n":
                return 14;
        }
        return null;
    }

    /// <summary>
    /// 获得控件位置.
    /// </summary>
    public List<ElementLocation> GetElementsLocation(IEnumerable<FrameworkElement> uiElements)
    {
        // Only elements bound to an AbstractSegmentModel count. Images give one entry, multi-path
        // controls give one per Path, and custom segments give one per child part, tagged with the
        // container; other element kinds add nothing.
        var collector = uiElements.ToList();
        var poss = new List<ElementLocation>();
        foreach (var element in collector)
        {
            if (element.DataContext is AbstractSegmentModel)
            {
                if (element is ImageSegment)
                {
                    var list = GetImageLocationInfo(element);
                    poss.AddRange(list);
                }
                else if (element is IPathSegmentControl)
                {
                    var list = GetPathSegmentLocationInfo(element);
                    poss.AddRange(list);
                }
                else if (element is CustomSegment)
                {
                    var list = GetCustomSegmentLocationInfo(element);
                    poss.AddRange(list);
                }
            }
        }
        return poss;
    }

    /// <summary>
    /// One entry built straight from the model's size and position, so no layout pass is needed.
    /// </summary>
    private List<ElementLocation> GetImageLocationInfo(FrameworkElement element)
    {
        var list = new List<ElementLocation>();
        if (!(element.DataContext is AbstractSegmentModel model))
        {
            return list;
        }
        var location = new ElementLocation
        {
            Element = element,
            ActualHeight = model.Height,
            ActualWidth = model.Width,
            Left = model.Left,
            Top = model.Top
        };
        list.Add(location);
        return list;
    }

    private List<ElementLocation> GetPathSegmentLocationInfo(FrameworkElement element)
    {
        // UpdateLayout runs first so the visual tree, ActualWidth and ActualHeight are current
        // before transforms are read.
        element?.UpdateLayout();
        var list = new List<ElementLocation>();
        if (!(element.DataContext is AbstractSegmentModel model))
        {
            return list;
        }
        var paths = element.FindVisualChildren<Path>().ToList();
        // When no visual Path children exist yet, logical children are used instead; those entries
        // carry only the parent data, with no position or size.
        if (paths.Count <= 0)
        {
            paths = element.FindLogicalChildren<Path>().ToList();
            foreach (var path in paths)
            {
                var pathlocation = new ElementLocation
                {
                    Parent = element,
                    ParentLeft = model.Left,
                    ParentTop = model.Top,
                    Element = path
                };
                list.Add(pathlocation);
            }
        }
        else
        {
            // Each path's position is a sample point mapped by its transform to the control: (0,0)
            // for most controls, (0.1,0.1) for matrices. E.g. a path translated by (12,5) at scale
            // 2 lands at (12,5), or (12.2,5.2) for a matrix, and ActualWidth 10 becomes 20.
            var pathSource = element is MatrixSegment ? new Point(0.1, 0.1) : new Point(0, 0);
            foreach (var path in paths)
            {
                var pathtransform = path.TransformToAncestor(element);
                var trans = pathtransform as MatrixTransform;
                var pathPostion = pathtransform.Transform(pathSource);
                var pathScaleX = trans?.Value.M11 ?? 1d;
                var pathScaleY = trans?.Value.M22 ?? 1d;
                var pathlocation = new ElementLocation
                {
                    Parent = element,
                    ParentLeft = model.Left,
                    ParentTop = model.Top,
                    Element = path,
                    Left = pathPostion.X,
                    Top = pathPostion.Y,
                    ActualHeight = path.ActualHeight * pathScaleY,
                    ActualWidth = path.ActualWidth * pathScaleX
                };
                list.Add(pathlocation);
            }
        }
        return list;
    }

    /// <summary>
    /// Places a single path view inside a custom segment using its transform to the container: size
    /// is the model size times the scale, e.g. Width 40 at scale 0.5 gives 20, and the offset
    /// becomes Left and Top.
    /// </summary>
    private List<ElementLocation> GetPathViewLocationInfo(FrameworkElement element, FrameworkElement custom)
    {
        var list = new List<ElementLocation>();
        if (!(element.DataContext is AbstractSegmentModel model))
        {
            return list;
        }

        var sl = element.TransformToAncestor(custom) as MatrixTransform;
        var subScaleX = sl?.Value.M11 ?? 1d;
        var subScaleY = sl?.Value.M22 ?? 1d;
        var subOffsetX = sl?.Value.OffsetX ?? 0d;
        var subOffsetY = sl?.Value.OffsetY ?? 0d;
        var subLocation = new ElementLocation
        {
            Element = element,
            ActualHeight = model.Height * subScaleY,
            ActualWidth = model.Width * subScaleX,
            Left = subOffsetX,
            Top = subOffsetY
        };
        list.Add(subLocation);
        return list;
    }
    /// <summary>
    /// Gathers entries for every child as GetElementsLocation does, with PathSegmentView handled as
    /// well. It then stamps each entry with the container and its model Left and Top as Grandparent
    /// data, giving up to three levels of coordinates per entry.
    /// </summary>
    private List<ElementLocation> GetCustomSegmentLocationInfo(FrameworkElement element)
    {
        var list = new List<ElementLocation>();
        if (!(element is CustomSegment customSegment) || !(customSegment.DataContext is AbstractSegmentModel model))
        {
            return list;
        }

        foreach (FrameworkElement child in customSegment.CustomItemsControl.Items)
        {
            if (child is ImageSegment)
            {
                var l = GetImageLocationInfo(child);
                list.AddRange(l);
            }
            else if (child is IPathSegmentControl)
            {
                var l = GetPathSegmentLocationInfo(child);
                list.AddRange(l);
            }
            else if (child is PathSegmentView)
            {
                var l = GetPathViewLocationInfo(child, customSegment);
                list.AddRange(l);
            }
        }
        foreach (var va in list)
        {
            va.Grandparent = element;
            va.GrandparentLeft = model.Left;
            va.GrandparentTop = model.Top;
        }

        return list;
    }
}
