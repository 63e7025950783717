/*
 * Central access to application data: project load and save with an open-progress event, image
 * files, matrix steps and play sentences, icon-based simulator and segment data, the undo/redo
 * manager and screen DPI.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using GalaSoft.MvvmLight;
using Q_LCD.Model;
using Q_LCD.Model.Image;
using Q_LCD.Model.MatrixPlayListModel;
using Q_LCD.Model.Project;
using Q_LCD.Model.SentenceData;
using Q_LCD.Model.SimutlorData.IconBaseData;
using Q_LCD.Model.UndoRedo;

namespace Q_LCD.Service
{
    public interface IDataService
    {
        event EventHandler<ProgressChangedEventArgs> OpenProjectProgressChanged;

        /// <summary>
        /// Delivers the result through a callback taking a TitleItem and an Exception instead of
        /// returning it; every other getter here returns its value directly.
        /// </summary>
        void GetTitleData(Action<TitleItem, Exception> callback);

        ObservableCollection<ImageDataModel> GetImageFiles();

        LcdProjectModel GetProject();

        IconBaseSimulatorModel GetIconBaseSimulatoModel();

        LcdProjectInfo GetConvertToLcdProject();

        List<ImageData> GetConvertToImageDatas();

        ObservableCollection<MartixStepModel> GetMartixSteps();

        List<MatrixPlaySentence> GetPlaySentenceList();

        IconSegmentDataBaseModel GetIconDataBase();

        UndoRedoManager GetUndoRedoManager();

        void ClearAllData();

        void InitializeIconBaseSimulatoModel();

        double GetDpiX();

        double GetDpiY();

        void SaveProjectFile(string filePath);

        void OpenProjectFile(string filePath);

    }
}
