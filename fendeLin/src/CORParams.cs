using System.Collections.Generic;
using System.Runtime.Serialization;

namespace fendeLin
{
    //Corona 参数信息
    /// <summary>
    ////代表一个被渲染文件的信息
    /// </summary>
    [DataContract]
    public class CRParams
    {
        /// <summary>
        //// 插件版本信息
        /// </summary>
        [DataMember]
        public string pluginVersion { get; set; }

        /// <summary>
        //// Corona Render 引擎自定义参数
        /// </summary>
        [DataMember]
        public CRCustom custom { get; set; }

        /// <summary>
        ////渲染结果文件夹
        /// </summary>
        [DataMember]
        public string ResultDir { get; set; }

        /// <summary>
        ////渲染时间
        /// </summary>
        [DataMember]
        public int delay { get; set; }

        /// <summary>
        ////未知参数，都传0  //FileRenderMinTime
        /// </summary>
        [DataMember]
        public int renderRate { get; set; }

        /// <summary>
        ////渲染通道名称 //FileRenderTime
        /// </summary>
        [DataMember]
        public string renderName { get; set; }

        /// <summary>
        ////渲染Job名称。(场景文件名) //sceneName
        /// </summary>
        [DataMember]
        public string name { get; set; }

        /// <summary>
        ////渲染软件名称 //MaxFileVersion
        /// </summary>
        [DataMember]
        public string software { get; set; }

        /// <summary>
        ////渲染器名称 //RendererString
        /// </summary>
        [DataMember]
        public string renderer { get; set; }

        /// <summary>
        ////当前场景中若有云渲染材质球则激活，值为1，若无则传null //CloudMaterialPresent
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int mc_scheme_id { get; set; }

        /// <summary>
        ////渲染场景文件路径 //sceneFile
        /// </summary>
        [DataMember]
        public string sceneFile { get; set; }

        /// <summary>
        ////渲染结果的输出路径 完整文件名。//OutputFileName
        /// </summary>
        [DataMember]
        public string outputFile { get; set; }

        /// <summary>
        ////默认通道数 值为3 //MaxPatchMode
        /// </summary>
        [DataMember]
        public int rgbChannel { get; set; }

        /// <summary>
        ////默认通道数 值为3，//MaxPatchMode
        /// </summary>
        [DataMember]
        public int aoChannel { get; set; }

        /// <summary>
        ////默认通道数 值为1 //MaxPatchMode
        /// </summary>
        [DataMember]
        public int outputMtlChannel { get; set; }

        /// <summary>
        ////默认通道数 值为1 //RenderGamma
        /// </summary>
        [DataMember]
        public float gamma { get; set; }

        /// <summary>
        ////场景使用的插件列表 //MaxPlugins
        /// </summary>
        [DataMember]
        public List<PluginInfo> plugins { get; set; }

        /// <summary>
        ////渲染得到的最终时间
        /// </summary>
        [DataMember]
        public float time { get; set; }

        /// <summary>
        /// 渲染环境变量 //3dsMax 固定值
        /// </summary>
        [DataMember]
        public List<string> envVars { get; set; }

        /// <summary>
        ///// 迭代值 传最终结果
        /// </summary>
        [DataMember]
        public float iteration { get; set; }

        /// <summary>
        /////噪点强度
        /// </summary> 
        [DataMember]
        public string noiseLevelLimit { get; set; }

        /// <summary>
        /////所有相机的信息列表 //CameraInfoList
        /// </summary>
        [DataMember]
        public List<CameraInfo> rows { get; set; }

        /// <summary>
        ////路径提取后的文件名 //fileList
        /// </summary>
        [DataMember]
        public List<string> files { get; set; }

        /// <summary>
        /// /传空数组
        /// </summary>
        [DataMember]
        public List<string[]> all { get; set; }

        /// <summary>
        /////渲染类型 1:Corona 2:Vray //rendererType
        /// </summary>
        [DataMember]
        public int pluginType { get; set; }
    }

    /// <summary>
    /////Corona 渲染器自定义参数
    /// </summary>
    [DataContract]
    public class CRCustom
    {
        /// <summary>
        ////// AO贴图细分//MaxPluginsCrRenderAoMatTexSubdivs
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string cr_ao_mat_tex_subdivs { get; set; }

        /// <summary>
        /////// AO等级//MaxPluginsCrRenderPostScaleAO
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string post_scale { get; set; }

        /// <summary>
        /////// 辐射等级//MaxPluginsCrRenderAoMatTexRadius
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string cr_ao_mat_tex_radius { get; set; }

        /// <summary>
        ////// //序列化后位图对象。//MaxPluginsBitmapInfoSerialized
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string img_info { get; set; }

        /// <summary>
        //// 暂时为0
        /// </summary>
        [DataMember]
        public int compose_psd { get; set; }

        /// <summary>
        //// 环境参数 固定元素 3dsMax。 环境参数
        /// </summary>
        [DataMember]
        public List<string> env_vars { get; set; }
    }


    ////Vray Plugin 参数信息
    /// <summary>
    //////代表一个被渲染文件的信息
    /// </summary>
    [DataContract]
    public class VRParams
    {
        /// <summary>
        ////// 插件版本信息
        /// </summary>
        [DataMember]
        public string pluginVersion { get; set; }

        /// <summary>
        ////渲染结果文件夹 //MaxResultPath
        /// </summary>
        [DataMember]
        public string ResultDir { get; set; }

        /// <summary>
        /////Vray Render 引擎自定义参数
        /// </summary>
        [DataMember]
        public VRCustom custom { get; set; }

        /// <summary>
        ////// 渲染时间
        /// </summary>
        [DataMember]
        public int delay { get; set; }

        /// <summary>
        ////// // 渲染Job名称。 场景名称//MaxSceneName
        /// </summary>
        [DataMember]
        public string name { get; set; }

        /// <summary>
        ////// 渲染软件名称 ////MaxSoftVersion
        /// </summary>
        [DataMember]
        public string software { get; set; }

        /// <summary>
        ////// 渲染器名称 //MacylaFenerName
        /// </summary>
        [DataMember]
        public string renderer { get; set; }

        /// <summary>
        ////// 渲染的总时间 //FileRenderMinTime
        /// </summary>
        [DataMember]
        public int renderRate { get; set; }

        /// <summary>
        ////// 未知参数 传空值 //FileRenderTime
        /// </summary>
        [DataMember]
        public string renderName { get; set; }

        /// <summary>
        ////// 场景文件路径 //sceneFile
        /// </summary>
        [DataMember]
        public string sceneFile { get; set; }

        /// <summary>
        ////渲染结果输出路径 //OutputFileName
        /// </summary>
        [DataMember]
        public string outputFile { get; set; }

        /// <summary>
        //// 默认值 RGB通道数 值为3 //MaxPatchMode
        /// </summary>
        [DataMember]
        public int rgbChannel { get; set; }

        /// <summary>
        ////// 默认初始值 3 //MaxPatchMode
        /// </summary>
        [DataMember]
        public int aoChannel { get; set; }

        /// <summary>
        ////// 默认初始值 1 //MaxPatchMode
        /// </summary>
        [DataMember]
        public int outputMtlChannel { get; set; }

        /// <summary>
        ////// 默认初始值 1 //RenderGamma
        /// </summary>
        [DataMember]
        public float gamma { get; set; }

        /// <summary>
        ////// 光子模式 //MacylaFenGiMode
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int mc_scheme_id { get; set; }

        /// <summary>
        ////// // 场景使用的插件 3dsMaxplugin.list //MaxPlugins
        /// </summary>
        [DataMember]
        public List<PluginInfo> plugins { get; set; }

        /// <summary>
        //// 场景中的相机信息列表 CameraInfoList
        /// </summary>
        [DataMember]
        public List<CameraInfo> rows { get; set; }

        /// <summary>
        //// 提取分析后的单个文件名称列表 fileList
        /// </summary>
        [DataMember]
        public List<string> files { get; set; }

        /// <summary>
        //// 环境参数 固定值 3dsMax
        /// </summary>
        [DataMember]
        public List<string> envVars { get; set; }

        /// <summary>
        //// 空数组
        /// </summary>
        [DataMember]
        public List<string[]> all { get; set; }

        /// <summary>
        ///// 渲染类型 1:Corona 2:Vray //rendererType
        /// </summary>
        [DataMember]
        public int pluginType { get; set; }
    }

    /// <summary>
    //// Vray渲染器自定义参数
    /// </summary>
    [DataContract]
    public class VRCustom
    {
        /// <summary>
        //// 辐射精度 //MaxPluginsVRayRenderAoMatTexSubdivs
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string vr_ao_mat_tex_subdivs { get; set; }

        /// <summary>
        //// AO 集合控制参数 //MaxPluginsVRayRenderPostScaleAO
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string post_scale { get; set; }

        /// <summary>
        //// 序列化后的位图对象 //MaxPluginsBitmapInfoSerialized
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string img_info { get; set; }

        /// <summary>
        //// 辐射强度 //MaxPluginsVRayRenderAoMatTexRadius
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string vr_ao_mat_tex_radius { get; set; }

        /// <summary>
        //// 暂时为0
        /// </summary>
        [DataMember]
        public int compose_psd { get; set; }

        /// <summary>
        //// 环境参数 固定元素 3dsMax。环境参数
        /// </summary>
        [DataMember]
        public List<string> env_vars { get; set; }
    }

    ////Camera 参数
    ////场景中相机信息
    [DataContract]
    public class CameraInfo
    {
        /// <summary>
        ////Corona：Set(getMAXSceneCurrentRenderActivy().data.renderElements.getPasses().paramContainer.param[1].value)；Vray：Execute hMacylaFenElementMgr.GetRenderElementFilename 0 //renderAovName
        /// </summary>
        [DataMember]
        public string camera { get; set; }

        /// <summary>
        ////resultDir。 Corona renderElements.FileName[1]~renderElements.FileName[renderElements.NumCorona()]//Vray QueryParam hMacylaFenElementMgr "GetRenderElementFilename" 0
        /// </summary>
        [DataMember]
        public string frame { get; set; }

        /// <summary>
        ////CVnOutputSizeX= SceneOutputWidth
        /// </summary>
        [DataMember]
        public int width { get; set; }

        /// <summary>
        ////GetNativeSceneOutputHeight
        /// </summary>
        [DataMember]
        public int height { get; set; }

        /// <summary>
        ////默认值,传null
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int panorama { get; set; }

        /// <summary>
        ////光子模式 MacylaFenGiMode //目前不适用多相机场景，传入场景中激活的相机。//MacylaFenGiMode
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int? photonMode { get; set; }

        /// <summary>
        ////GIMapWidth //目前不适用多相机场景，传入场景中激活的相机。
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int? giWidth { get; set; }

        /// <summary>
        ////GIMapHeight //目前不适用多相机场景，传入场景中激活的相机。
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int? giHeight { get; set; }

        /// <summary>
        /////对应图状灯光或VRAY中irradiance map //IBLFileName //目前不适用多相机场景，传入场景中激活的相机。
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string irradiance { get; set; }

        /// <summary>
        /////对应VRAY中的Light cache //目前不适用多相机场景， 传入场景中激活的相机。
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string lightCache { get; set; }

        /// <summary>
        ////是否激活 //目前不适用多相机场景，传入场景中激活的相机。
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int? activate { get; set; }
    }
    /// <summary>
    ////代表插件信息
    /// </summary>
    [DataContract]
    public class PluginInfo
    {
        /// <summary>
        ////渲染插件名称 //MaxPluginName
        /// </summary>
        [DataMember]
        public string name { get; set; }

        /// <summary>
        ////修正后的插件版本（四段） //MaxPluginVersion
        /// </summary>
        [DataMember]
        public string version { get; set; }

        /// <summary>
        ////Description中的原始插件版本。(3dsMaxplugin.list 中描述的插件版本，一般是三段) 
        /// </summary>
        [DataMember]
        public string originalVersion { get; set; }
    }
}
