/*
 * The program's texts in Chinese, English and Korean, chosen by GlobalObject.Language. Views bind
 * to the properties of Singleton; UpdateAll tells every binding to read them again after the
 * language changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ValvoLio
{
    public class LanguageNotify : INotifyPropertyChanged
    {
        public static LanguageNotify Singleton { get; } = new LanguageNotify();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with an empty name, which refreshes every property.
        /// </summary>
        public void UpdateAll()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }

        /// <summary>
        /// Chinese, English and Korean, in that order.
        /// </summary>
        private static readonly Dictionary<string, string[]> texts = new Dictionary<string, string[]>
        {
            { "Topic_Error0", new[] { "没有连接或选中的屏幕", "No screen is connected or selected", "연결되었거나 선택된 화면이 없습니다" } },
            { "Topic_Error1", new[] { "无法打开该文件", "The file could not be opened", "파일을 열 수 없습니다" } },
            { "Topic_Error2", new[] { "主题保存失败", "The theme could not be saved", "테마를 저장하지 못했습니다" } },
            { "DataRecordType_None", new[] { "无", "None", "없음" } },
            { "DataRecordType_TemperatureCPU", new[] { "CPU温度", "CPU temperature", "CPU 온도" } },
            { "DataRecordType_TemperatureGPU", new[] { "GPU温度", "GPU temperature", "GPU 온도" } },
            { "DataRecordType_UsageRateCPU", new[] { "CPU使用率", "CPU usage", "CPU 사용률" } },
            { "DataRecordType_UsageRateGPU", new[] { "GPU使用率", "GPU usage", "GPU 사용률" } },
            { "DataRecordType_PowerCPU", new[] { "CPU功耗", "CPU power", "CPU 전력" } },
            { "DataRecordType_FanSpeed", new[] { "风扇转速", "Fan speed", "팬 속도" } },
            { "DataRecordType_ColockCPU", new[] { "CPU频率", "CPU clock", "CPU 클럭" } },
            { "DataRecordType_ColockGPU", new[] { "GPU频率", "GPU clock", "GPU 클럭" } },
            { "DataRecordType_UsageRateRAM", new[] { "内存使用率", "RAM usage", "메모리 사용률" } },
            { "DataRecordType_NetworkUp", new[] { "上传速度", "Upload speed", "업로드 속도" } },
            { "DataRecordType_NetworkDown", new[] { "下载速度", "Download speed", "다운로드 속도" } },
            { "System_Temperature", new[] { "温度", "Temperature", "온도" } },
            { "System_Frequency", new[] { "频率", "Frequency", "주파수" } },
            { "System_Usage", new[] { "使用率", "Usage", "사용률" } },
            { "System_Used", new[] { "已使用", "Used", "사용됨" } },
            { "System_Sending", new[] { "发送", "Sending", "송신" } },
            { "System_Accept", new[] { "接收", "Receiving", "수신" } },
            { "Upload_Title", new[] { "制作主题", "Make a theme", "테마 만들기" } },
            { "Upload_Play", new[] { "播放", "Play", "재생" } },
            { "Upload_Pause", new[] { "暂停", "Pause", "일시 정지" } },
            { "Upload_Save", new[] { "保存", "Save", "저장" } },
            { "Upload_Cancel", new[] { "取消", "Cancel", "취소" } },
            { "Upload_Converting", new[] { "正在转换视频…", "Converting the video…", "동영상 변환 중…" } },
            { "Setting_AutoStart", new[] { "开机启动", "Start with Windows", "Windows 시작 시 실행" } },
            { "Setting_MinStart", new[] { "启动时最小化", "Start minimized", "최소화로 시작" } },
            { "Setting_Fahrenheit", new[] { "以华氏度显示温度", "Show temperatures in Fahrenheit", "온도를 화씨로 표시" } },
            { "Setting_SoftwareVersion", new[] { "软件版本", "Software version", "소프트웨어 버전" } },
            { "Setting_FirmwareVersion", new[] { "固件版本", "Firmware version", "펌웨어 버전" } },
            { "Setting_Language", new[] { "语言", "Language", "언어" } },
            { "Setting_ResetLcd", new[] { "恢复屏幕默认设置", "Reset the screen", "화면 초기화" } },
            { "Main_SystemInfo", new[] { "系统信息", "System", "시스템 정보" } },
            { "Main_Layout", new[] { "屏幕布局", "Layout", "화면 배치" } },
            { "Main_Themes", new[] { "主题", "Themes", "테마" } },
            { "Main_Light", new[] { "灯光", "Light", "조명" } },
            { "Main_Setting", new[] { "设置", "Settings", "설정" } },
            { "Main_OpenFile", new[] { "打开图片、GIF或视频", "Open a picture, GIF or video", "사진, GIF 또는 동영상 열기" } },
            { "Main_Media", new[] { "图片、GIF和视频", "Pictures, GIFs and videos", "사진, GIF 및 동영상" } },
        };

        /// <summary>
        /// The text named key in the current language; a language other than the three gives
        /// English.
        /// </summary>
        private static string Text([CallerMemberName] string key = null)
        {
            int index = GlobalObject.Language == "Chinese" ? 0 : GlobalObject.Language == "Korean" ? 2 : 1;
            return texts[key][index];
        }

        public string Topic_Error0 { get { return Text(); } }
        public string Topic_Error1 { get { return Text(); } }
        public string Topic_Error2 { get { return Text(); } }
        public string DataRecordType_None { get { return Text(); } }
        public string DataRecordType_TemperatureCPU { get { return Text(); } }
        public string DataRecordType_TemperatureGPU { get { return Text(); } }
        public string DataRecordType_UsageRateCPU { get { return Text(); } }
        public string DataRecordType_UsageRateGPU { get { return Text(); } }
        public string DataRecordType_PowerCPU { get { return Text(); } }
        public string DataRecordType_FanSpeed { get { return Text(); } }
        public string DataRecordType_ColockCPU { get { return Text(); } }
        public string DataRecordType_ColockGPU { get { return Text(); } }
        public string DataRecordType_UsageRateRAM { get { return Text(); } }
        public string DataRecordType_NetworkUp { get { return Text(); } }
        public string DataRecordType_NetworkDown { get { return Text(); } }
        public string System_Temperature { get { return Text(); } }
        public string System_Frequency { get { return Text(); } }
        public string System_Usage { get { return Text(); } }
        public string System_Used { get { return Text(); } }
        public string System_Sending { get { return Text(); } }
        public string System_Accept { get { return Text(); } }
        public string Upload_Title { get { return Text(); } }
        public string Upload_Play { get { return Text(); } }
        public string Upload_Pause { get { return Text(); } }
        public string Upload_Save { get { return Text(); } }
        public string Upload_Cancel { get { return Text(); } }
        public string Upload_Converting { get { return Text(); } }
        public string Setting_AutoStart { get { return Text(); } }
        public string Setting_MinStart { get { return Text(); } }
        public string Setting_Fahrenheit { get { return Text(); } }
        public string Setting_SoftwareVersion { get { return Text(); } }
        public string Setting_FirmwareVersion { get { return Text(); } }
        public string Setting_Language { get { return Text(); } }
        public string Setting_ResetLcd { get { return Text(); } }
        public string Main_SystemInfo { get { return Text(); } }
        public string Main_Layout { get { return Text(); } }
        public string Main_Themes { get { return Text(); } }
        public string Main_Light { get { return Text(); } }
        public string Main_Setting { get { return Text(); } }
        public string Main_OpenFile { get { return Text(); } }
        public string Main_Media { get { return Text(); } }
    }
}
