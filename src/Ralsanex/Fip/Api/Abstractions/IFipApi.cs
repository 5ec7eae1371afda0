using Ralsanex.Fip.Device;
using Ralsanex.Fip.Models.Fip;
using Ralsanex.Fip.Models.Tests;
using System.Collections.Generic;

namespace Ralsanex.Fip.Api.Abstractions
{
    /// <summary>
    /// Device-level FIP operations. Apart from SupportMode, GetFips and CancelConnection, every
    /// member takes the FipHandle returned by Connect. CancelConnection takes the ConnectParameters
    /// given to Connect, so it can address a connection attempt that has not yet produced a handle.
    /// The CanChange queries are separate from the matching Set calls. GetImage and GetLiveImage
    /// share a summary but return different types: one returns a single drawable, the other an
    /// IRefreshableReference. Live video and sampling each run between a Start call and a Stop call
    /// on the same handle.
    /// </summary>
    public interface IFipApi
    {
        /// <summary>
        /// Возвращает true, если модель FIP поддерживает указанный режим работы
        /// </summary>
        bool SupportMode(FipMode mode);
        /// <summary>
        /// Возвращает список найденных устройств
        /// </summary>
        IList<FipDescriptor> GetFips(FipFilter filter);
        /// <summary>
        /// Подключается к FIP
        /// </summary>
        FipHandle Connect(ConnectParameters connectParameters);
        /// <summary>
        /// Выполняет проверку опций
        /// </summary>
        FipOptionsOperationResult ProcessOptions(FipHandle handle);
        /// <summary>
        /// Прерывает подключение
        /// </summary>
        bool CancelConnection(ConnectParameters connectParameters);
        /// <summary>
        /// Отключается от FIP
        /// </summary>
        void Disconnect(FipHandle handle);
        /// <summary>
        /// Запускает процедуру обновления ПО, если требуется
        /// </summary>
        FipFirmwareUpdate UpdateFirmware(FipHandle handle);
        /// <summary>
        /// Запускает съемку измерения
        /// </summary>
        CaptureState Capture(FipHandle handle, CaptureParameters captureParameters);
        /// <summary>
        /// Запускает передачу видеопотока
        /// </summary>
        void StartLiveVideo(FipHandle handle);
        /// <summary>
        /// Останавливает передачу видеопотока
        /// </summary>
        void StopLiveVideo(FipHandle handle);
        /// <summary>
        /// Запускает оцифровку входных сигналов
        /// </summary>
        void StartSampling(FipHandle handle);
        /// <summary>
        /// Останавливает оцифровку входных сигналов
        /// </summary>
        void StopSampling(FipHandle handle);
        /// <summary>
        /// Возвращает true, если для FIP можно переключать включение/отключение функции автоцентрирования
        /// </summary>
        bool CanChangeAutoCenter(FipHandle handle);
        /// <summary>
        /// Возвращает true, если для FIP можно переключать включение/отключение функции автофокусировки
        /// </summary>
        bool CanChangeAutoFocus(FipHandle handle);
        /// <summary>
        /// Возвращает true, если для FIP можно переключать включение/отключение функции автоматической съемки
        /// </summary>
        bool CanChangeAutoCapture(FipHandle handle);
        /// <summary>
        /// Возвращает true, если для FIP можно переключать включение/отключение функции автоматического анализа
        /// </summary>
        bool CanChangeAutoAnalysis(FipHandle handle);
        /// <summary>
        /// Возвращает true, если для FIP можно переключать увеличение камеры
        /// </summary>
        bool CanChangeMagnification(FipHandle handle);
        /// <summary>
        /// Возвращает true, если для FIP можно переключать яркость камеры
        /// </summary>
        bool CanChangeBrightness(FipHandle handle);
        /// <summary>
        /// Включает и отключает функцию автоцентрирования
        /// </summary>
        void SetAutoCenter(FipHandle handle, bool autoCenterEnabled);
        /// <summary>
        /// Включает и отключает функцию автофокусировки
        /// </summary>
        void SetAutoFocus(FipHandle handle, bool autoFocusEnabled);
        /// <summary>
        /// Включает и отключает функцию автоматической съемки
        /// </summary>
        void SetAutoCapture(FipHandle handle, bool autoCaptureEnabled);
        /// <summary>
        /// Включает и отключает функцию автоматического анализа
        /// </summary>
        void SetAutoAnalysis(FipHandle handle, bool autoAnalysisEnabled);
        /// <summary>
        /// Включает и отключает функцию автоматической яркости
        /// </summary>
        void SetAutoBrightness(FipHandle handle, bool autoBrightnessEnabled);
        /// <summary>
        /// Устанавливает новое значение ручной яркости
        /// </summary>
        void SetBrightness(FipHandle handle, int brightness);
        /// <summary>
        /// Устанавливает новое значение увеличения
        /// </summary>
        void SetMagnification(FipHandle handle, Magnification magnification);
        /// <summary>
        /// Возвращает текущую видеокартинку
        /// </summary>
        ICmaxDrawable GetImage(FipHandle handle);
        /// <summary>
        /// Возвращает текущую видеокартинку
        /// </summary>
        IRefreshableReference GetLiveImage(FipHandle fipHandle);
        /// <summary>
        /// Возвращает изображение полярности и непрерывности
        /// </summary>
        ICmaxDrawable GetPolarityContinuityImage(FipHandle handle);
        /// <summary>
        /// Запускает процедуру автофокуса
        /// </summary>
        void ResetAutoFocus(FipHandle handle);
        /// <summary>
        /// Устанавливает состояние и цвет индикаторов
        /// </summary>
        void SetLed(FipHandle handle, FipLedState state, FipLedColor color);
        /// <summary>
        /// Устанавливает настройки прибора при анализе полярности и непрерывности
        /// </summary>
        void SetTestConfig(FipHandle handle, ITestConfig testConfig, TestParameters testParameters);
        /// <summary>
        /// Переводит FIP в энергосберегающий режим
        /// </summary>
        void SetPowerSaveMode(FipHandle handle, bool powerSaveMode);
        /// <summary>
        /// Сбрасывает состояние нажатия кнопки съемки
        /// </summary>
        void DismissCaptureButton(FipHandle handle);
        /// <summary>
        /// Устанавливает параметры автономного режима
        /// </summary>
        void SetAutonomousProbe(FipHandle handle, AutonomousParameters autonomousParameters);
        /// <summary>
        /// Устанавливает параметры отображения сетки MF
        /// </summary>
        void DisplayMfOverlay(FipHandle handle, bool display);
    }
}
