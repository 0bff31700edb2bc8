/*
 * Declares the help pages of the application as members of one enum. The first block of members
 * takes implicit values that count up from zero in declaration order, so None is 0, Introduction
 * is 1 and RTUVariables_DNP3_Internal_Indication_Register is 414. A second block gives extra names
 * that point at an existing page by being assigned that member, so they add no new value. The
 * final block restarts numbering at an explicit 411 and counts up from there to the last member.
 */
namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// Each member names one help topic, and the name alone is the whole link to its page, so
    /// renaming a member breaks the lookup for that screen unless the matching page name changes
    /// with it.
    /// </summary>
    public enum HelpTopics
    {
        /// <summary>
        /// The first member, so it takes the default value zero, which is also what an unset field
        /// of this type holds; keep it first so a screen with no topic chosen falls here rather
        /// than on a real page.
        /// </summary>
        None,
        /// <summary>
        /// Introduction is the first real page and takes the value 1. Every implicit member below
        /// it is one more than the member before it, so inserting a member anywhere in this block
        /// renumbers every implicit member after it.
        /// </summary>
        Introduction,
        /// <summary>
        /// A name with an underscore marks a subtopic, with the parent topic before the underscore
        /// and the section after it, as with Introduction and its RTU section here.
        /// </summary>
        Introduction_Kingfisher_RTUs,
        /// <summary>
        /// Parent and subtopic members are simply neighbours, as with ToolboxPLUS (3) and
        /// ToolboxPLUS_System_Requirements (4). Nothing in the enum ties them together except the
        /// shared prefix before the underscore.
        /// </summary>
        ToolboxPLUS,
        ToolboxPLUS_System_Requirements,
        Firmware,
        SoftwareInstallation,
        SoftwareInstallation_Full_Install,
        SoftwareUpdates,
        ReleaseNotes,
        Navigation,
        Navigation_Software_Layout,
        MenuBar,
        MenuBar_File_Menu,
        MenuBar_Edit_Menu,
        MenuBar_Tools_Menu,
        MenuBar_Help_Menu,
        /// <summary>
        /// Top-level topic names run their words together with no separator, as here, while
        /// subtopic sections keep underscores between words. An underscore in a top-level name
        /// would read as a parent and a section.
        /// </summary>
        MultipleWaystoSelectaMenu,
        Workspace,
        UserInterfaceElements,
        UserInterfaceElements_Time_Interval_Control,
        ProjectsGroupsandRTUs,
        ProjectsGroupsandRTUs_Overview,
        CreatingaProject,
        GroupingRTUs,
        AddingRTUs,
        Renaming,
        ProjectProperties,
        RTUConfiguration,
        RTUConfiguration_Overview,
        AddModules,
        AddModules_Backplanes_and_Racks,
        AddModules_Adding_Modules,
        AddModules_Example,
        RTUProperties,
        Protocols,
        Protocols_Kingfisher_Protocol,
        /// <summary>
        /// Section names that repeat under one parent take a numeric suffix, because enum member
        /// names must be unique within the type; Overview, Overview_2, Overview_3 and Overview_4
        /// are separate pages under Protocols.
        /// </summary>
        Protocols_Overview,
        Protocols_Kingfisher_Variables,
        Protocols_Port_Types,
        /// <summary>
        /// Protocols_Modbus has the value 40. It is also reached through the ModbusOverview alias
        /// further down, so the two names compare equal.
        /// </summary>
        Protocols_Modbus,
        Protocols_Overview_2,
        Protocols_Data_Types,
        Protocols_Modbus_Variables,
        Protocols_Extended_Addresses,
        Protocols_Modbus_Settings,
        Protocols_DNP3,
        Protocols_Overview_3,
        /// <summary>
        /// The suffix counts repeats under the same parent only, so Data_Types_2 is the second
        /// Data_Types section, while Overview_3 above is the third Overview.
        /// </summary>
        Protocols_Data_Types_2,
        Protocols_DNP_Variables,
        Protocols_Port_Types_2,
        Protocols_DNP_Settings,
        Protocols_Data_Concentration_Using_Mapping,
        Protocols_Allen_Bradley_DF_1,
        Protocols_SNMP,
        Protocols_HART,
        Protocols_User_Defined,
        Protocols_SMS,
        /// <summary>
        /// Protocols_NTP has the value 62 and is the target of the NtpOverview alias, so either
        /// name yields the same value.
        /// </summary>
        Protocols_NTP,
        Protocols_HTTP,
        Protocols_VRRP,
        Protocols_Terminal_Server,
        Protocols_Overview_4,
        Protocols_Configuring_the_Workstation,
        Protocols_Configuring_the_RTU,

        /// <summary>
        /// Ports has the value 69, which it shares with the alias CommunicationsPorts. Adding a
        /// section here shifts every later implicit value, but the alias still follows Ports
        /// because it refers to it by name.
        /// </summary>
        Ports,
        Ports_Ethernet,
        Ports_Serial_RS232_422_485,
        Ports_Serial_Fibre_Optic,
        Ports_Dual_Serial,
        Ports_Dialup,
        Ports_Remaining_Online,
        Ports_Dialling_a_Paging_Service,
        Ports_Line,
        Ports_HART,
        Ports_Spread_Spectrum_Radio,
        Routes,
        Routes_RTU_Networking,
        Routes_Indirect_Routing,
        Routes_Relaying_Radio_Messages,
        Routes_Dynamic_Route_Changes,
        Routes_IP_Routes,
        PhoneNumbers,

        /// <summary>
        /// Programs, RedundancySettings and several later members stand alone with no subtopics.
        /// Their values still follow the running count, 87 and 88 here.
        /// </summary>
        Programs,

        RedundancySettings,
        
        ModuleProperties,
        /// <summary>
        /// Underscores act both as the subtopic separator and inside the module code. Here the
        /// parent name ends at the first underscore, with ModuleProperties as the parent and
        /// PS_1x_2x as the section.
        /// </summary>
        ModuleProperties_PS_1x_2x,
        ModuleProperties_CP_30,
        ModuleProperties_MC_31,
        ModuleProperties_AI_1_4,
        ModuleProperties_AI_10,
        ModuleProperties_AO_2_3,
        ModuleProperties_IO_3_4_5,
        /// <summary>
        /// A double underscore joins two module groups that share one page, here the DO modules and
        /// IO_2.
        /// </summary>
        ModuleProperties_DO_1_2_5_6__IO_2,
        ModuleProperties_DI_10,
        ModuleProperties_DI_1_5,
        
        Dictionary,
        Dictionary_Variables,
        Dictionary_ISaGRAF,
        /// <summary>
        /// The section title repeats the parent word, which gives Dictionary_Dictionary_Workspace.
        /// The name is kept word for word rather than shortened, because it has to match its page.
        /// </summary>
        Dictionary_Dictionary_Workspace,

        AddingVariables,
        AddingVariables_Variable_Names,
        AddingVariables_Creating_a_Single_Variable,
        AddingVariables_Creating_Multiple_Variables,
        AddingVariables_Creating_DNP3_Variables,

        EditingVariables,

        ExportingandImportingVariables,

        Maps,
        Maps_Viewing_RTU_Locations,

        PositioninganRTU,

        FindinganRTU,

        ISaGRAF,
        ISaGRAF_ISaGRAF_Overview,
        /// <summary>
        /// FunctionBlocks (117) is a top-level topic separate from ISaGRAFFunctionBlocks (133)
        /// further down. They are distinct members with distinct values.
        /// </summary>
        FunctionBlocks,

        GettingStarted,
        GettingStarted_Defining_a_Program,
        GettingStarted_Entering_Logic,
        GettingStarted_Downloading_to_the_RTU,
        GettingStarted_Debugging_with_ISaGRAF,
        GettingStarted_ISaGRAF_Dictionary,

        HowLogicisExecuted,

        ISaGRAFTips,

        ISaGRAFVariableTypes,
        ISaGRAFVariableTypes_Standard_Variable_Types,
        ISaGRAFVariableTypes_Other_Variable_Types,
        ISaGRAFVariableTypes_IOPOINT_Types,

        ISaGRAFConstants,

        ISaGRAFReservedNames,

        ISaGRAFLicensingDetails,
        ISaGRAFFunctionBlocks,
        
        // KingfisherPortocol
        KingfisherProtocol,
        /// <summary>
        /// Subtopics of the function block groups carry the upper-case block name after the group
        /// name. The head KingfisherProtocol is 134, and its entries run from 135 to 143.
        /// </summary>
        KingfisherProtocol_KF_RX_DATA,
        KingfisherProtocol_KF_TX_DATA,
        KingfisherProtocol_KF_NW_RX_DATA,
        KingfisherProtocol_KF_NW_TX_DATA,
        KingfisherProtocol_KF_RX_UPDATE_SINGLE,
        KingfisherProtocol_KF_GET_VARIABLE,
        KingfisherProtocol_KF_SET_VARIABLE,
        KingfisherProtocol_KF_RX_EVENT_LOGS,
        KingfisherProtocol_KF_TX_EVENT_LOGS,

        // DNP3 Protocol
        DNP3Protocol,
        DNP3Protocol_DNPM_CLASS_POLL,
        DNP3Protocol_DNPM_INTEGRITY_POLL,
        DNP3Protocol_DNPM_READ_GROUP,
        DNP3Protocol_DNPM_ANALOG_16BIT_COMMAND,
        /// <summary>
        /// This member is written as a phrase, unlike the DNPM names around it. Order within a
        /// group only fixes values, so moving it would renumber the members that follow.
        /// </summary>
        DNP3Protocol_DNP3_Select_and_Operate,
        DNP3Protocol_DNPM_ANALOG_32BIT_COMMAND,
        DNP3Protocol_DNPM_ANALOG_FLOAT_COMMAND,
        DNP3Protocol_DNPM_BINARY_COMMAND,
        DNP3Protocol_DNPM_FREEZE_COUNTERS,
        DNP3Protocol_DNPM_UNSOL_ENABLE,
        DNP3Protocol_DNPM_UNSOL_DISABLE,
        DNP3Protocol_DNPM_COLD_RESTART,
        DNP3Protocol_DNPM_WARM_RESTART,
        DNP3Protocol_DNPM_CLEAR_RESTART,
        DNP3Protocol_DNPM_LINK_RESET,
        DNP3Protocol_DNPM_TIME_SYNC,
        DNP3Protocol_DNPS_NEED_TIME,
        DNP3Protocol_DNPS_UNSOL_ENABLE,
        DNP3Protocol_DNPS_UNSOL_DISABLE,

        // Modbus Protocol
        ModbusProtocol,
        /// <summary>
        /// The parent word appears again in upper case after the underscore. Enum.Parse compares
        /// names case-sensitively unless told otherwise, so this casing has to match exactly.
        /// </summary>
        ModbusProtocol_MODBUS,
        ModbusProtocol_Supported_function_codes,

        // AllenBradleyDF1Protocol
        AllenBradleyDF1Protocol,
        AllenBradleyDF1Protocol_ABDF1_RX,
        AllenBradleyDF1Protocol_ABDF1_TX,

        // HART Protocol
        HARTProtocol,
        HARTProtocol_HART,
        HARTProtocol_Supported_HART_Commands,

        // SNMPClient Protocol
        SNMPClientProtocol,
        SNMPClientProtocol_SNMP_GET_INT,
        SNMPClientProtocol_SNMP_GET_UINT,
        SNMPClientProtocol_SNMP_GET_STRING,
        SNMPClientProtocol_SNMP_GET_OBJID,
        SNMPClientProtocol_SNMP_GET_BULK,
        SNMPClientProtocol_SNMP_SET_INT,
        SNMPClientProtocol_SNMP_SET_UINT,
        SNMPClientProtocol_SNMP_SET_STRING,
        SNMPClientProtocol_SNMP_SET_OBJID,
        SNMPClientProtocol_SNMP_SET_VALUE,

        // SNMPTrap Protocol
        SNMPTrapProtocol,
        SNMPTrapProtocol_SNMP_GET_TRAP,
        SNMPTrapProtocol_SNMP_SEND_TRAP,

        // SNMPRMSTrap Protocol
        SNMPRMSTrapProtocol,
        SNMPRMSTrapProtocol_SNMPRMS,
        SNMPRMSTrapProtocol_Supported_Message_Types,

        // Userdefined Protocol
        UserDefinedProtocol,
        UserDefinedProtocol_USER_TX,
        UserDefinedProtocol_USER_RX,
        UserDefinedProtocol_USER_RX_BYTES,

        // SMS Protocol     
        SMSProtocol,
        SMSProtocol_SEND_SMS,
        SMSProtocol_PHONE_TO_STRING,

        // VRRPProtocol
        VRRPProtocol,
        VRRPProtocol_VRRP,

        // General Communications
        GeneralCommunications,
        GeneralCommunications_KF_GET_COMM_STATS,
        GeneralCommunications_Interpreting_communications_statistics,
        GeneralCommunications_KF_RESET_COMM_STATS,
        GeneralCommunications_KF_GET_PORT_STATS,
        GeneralCommunications_KF_RESET_PORT_STATS,
        GeneralCommunications_KF_GET_PENDING,
        GeneralCommunications_KF_GET_ROUTE,
        GeneralCommunications_KF_SET_ROUTE,

        // EventLogging
        EventLogging,
        EventLogging_KF_EVENT_LOG,
        EventLogging_KF_CLEAR_EVENT_LOGS,
        EventLogging_KF_GET_EVENT_LOG_COUNT,

        // RTUSystemData
        RTUSystemData,
        RTUSystemData_KF_GET_ADDRESS,
        RTUSystemData_KF_GET_FIRMWARE,
        RTUSystemData_KF_GET_RTU_TYPE,
        RTUSystemData_KF_GET_SYSTEMID,
        RTUSystemData_KF_GET_PROCESSOR,
        RTUSystemData_KF_GET_MODULE_TYPE,
        RTUSystemData_KF_GET_MODULE_OK,
        RTUSystemData_KF_RESET_MODULE,
        /// <summary>
        /// RTUSystemData_REBOOT and the GET_ and SET_ names below it lack the KF_ prefix their
        /// neighbours carry. They are used exactly as they stand.
        /// </summary>
        RTUSystemData_REBOOT,
        RTUSystemData_KF_GET_RTC,
        RTUSystemData_KF_SET_RTC,
        RTUSystemData_KF_GET_TIME,
        RTUSystemData_KF_SET_TIME,
        RTUSystemData_GET_BP12V,
        RTUSystemData_GET_LOWBATT,
        RTUSystemData_SET_BPFIELD,
        RTUSystemData_SET_BPAUX,

        MathsandLogic,
        MathsandLogic_INCREMENT,
        MathsandLogic_DECREMENT,
        MathsandLogic_ChangeDetect,
        MathsandLogic_MulDiv,
        MathsandLogic_MULDIV_INT,
        MathsandLogic_BCD_TO_BINARY,
        MathsandLogic_BINARY_TO_BCD,
        MathsandLogic_FPACK,
        MathsandLogic_FUNPACK,
        MathsandLogic_F64PACK,
        MathsandLogic_F64UNPACK,
        MathsandLogic_U32PACK,
        MathsandLogic_U32UNPACK,
        MathsandLogic_U64PACK,
        MathsandLogic_U64UNPACK,
        MathsandLogic_NBIT,
        MathsandLogic_NCBT,
        MathsandLogic_NOBT,

        PIDController,
        PIDController_KF_PID,

        GasFlowCalculations,
        GasFlowCalculations_AGA3,
        GasFlowCalculations_AGA5,
        GasFlowCalculations_AGA7,
        GasFlowCalculations_Calculation_Units,
        GasFlowCalculations_AGA8_GROSS,
        GasFlowCalculations_AGA8_DETAILED,
        GasFlowCalculations_AGA11,
        GasFlowCalculations_GBT17747_2,
        GasFlowCalculations_GBT21446,

        ObsoleteFunctionBlocks,
        /// <summary>
        /// ObsoleteFunctionBlocks is an ordinary group, with values 261 to 267. Nothing in the enum
        /// keeps these members from being chosen like any others.
        /// </summary>
        ObsoleteFunctionBlocks_AGA1,
        ObsoleteFunctionBlocks_AGA9,
        ObsoleteFunctionBlocks_DNPM_ANALOG_COMMAND,
        ObsoleteFunctionBlocks_IMAGE,
        ObsoleteFunctionBlocks_TRIO,
        ObsoleteFunctionBlocks_KF_CLEAR_PENDING,

        /// <summary>
        /// The doubled underscore and the repeated phrase are part of the name; keep it exactly as
        /// it stands so it still matches its page.
        /// </summary>
        ISaGRAF_LogicExamples_ISaGRAF__Logic_Examples,

        DetectingModules,
        Scaling,
        HoursON,
        CountingPulses,
        FlowTotalisation,
        DailyTotals,
        ExceptionReportingDigitals,
        ExceptionReportingDigitals_Monitoring_A_Single_Bit,
        ExceptionReportingDigitals_Monitoring_Multiple_Bits,
        ExceptionReportingDigitals_Sending_The_Exception_Report,
        ExceptionReportingAnalogVariables,

        /// <summary>
        /// Named EventLogging_2 because EventLogging is already taken by the function block group
        /// above; this group holds the logic examples for logging.
        /// </summary>
        EventLogging_2,
        /// <summary>
        /// Subtopics of EventLogging_2 are written with the plain EventLogging prefix, the same one
        /// used by the function block pages 209 to 211. The prefix alone therefore does not say
        /// which group a section belongs to; only its position in the list does.
        /// </summary>
        EventLogging_Logging_Kingfisher_Variables,
        EventLogging_Logging_DNP_Variables,
        
        LogicExamplesPolling,
        LogicExamplesPolling_Basic_Polling,
        LogicExamplesPolling_Polling_After_Data_Has_Expired,
        
        /// <summary>
        /// Named ModbusProtocol_2 because ModbusProtocol already heads the function block group;
        /// this one covers setting up an RTU as slave or master.
        /// </summary>
        ModbusProtocol_2,
        /// <summary>
        /// As with the logging examples, these sections use the ModbusProtocol prefix without the
        /// _2. They share that prefix with ModbusProtocol_MODBUS and its neighbour above.
        /// </summary>
        ModbusProtocol_Setting_up_an_RTU_to_be_a_Modbus_Slave,
        ModbusProtocol_Setting_up_an_RTU_to_be_a_Modbus_Master,
        
        // AllenBradleyProtocol
        AllenBradleyProtocol,
        AllenBradleyProtocol_Communicating_With_an_Allen_Bradley_SLC500_PLC,
        
        SendinganSMS,
        SendinganSMS_Configuration,
        SendinganSMS_Logic,
        
        Redundancy,
        
        RedundantProcessors,
        RedundantProcessors_Overview,
        RedundantProcessors_Active_and_Standby_Processor_Operation,
        RedundantProcessors_Configuring_Redundant_Processors,
        RedundantProcessors_Detecting_Status_in_Logic,
        RedundantProcessors_Shared_IP_Address,
        RedundantProcessors_Downloading_Configurations,

        RedundantPowerSupplies,

        RedundantCommunications,

        RedundantPCs,

        // Security and RBAC
        Security,
        Security_Overview,
        /// <summary>
        /// SecurityPolicies and the topics after it have no Security_ prefix. By the underscore
        /// pattern they are top-level topics of their own, even though they follow the Security
        /// group.
        /// </summary>
        SecurityPolicies,
        ProjectTamperDetection,
        SecurityPolicyDistributionScenarios,
        SecurityPolicyDistributionScenarios_Securing_an_RTU,
        SecurityPolicyDistributionScenarios_Project_Copies_on_Same_PC,
        SecurityPolicyDistributionScenarios_RTU_Connections,

        SecuringaProject,

        UnsecuringaProject,

        RoleBasedAccessControl,
        RolesandPermissions,

        ManagingUsers,
        ManagingUsers_Adding_a_User,
        ManagingUsers_Deleting_a_User,
        
        ManagingRoles,
        ManagingRoles_Adding_a_Role,
        ManagingRoles_Deleting_a_Role,

        ManagingaSecuredRTU,
        ManagingaSecuredRTU_Securing_an_RTU,
        ManagingaSecuredRTU_Connecting_to_a_Secured_RTU,
        ManagingaSecuredRTU_Unsecuring_an_RTU,

        MaintainingSecurity,
        MaintainingSecurity_Passwords,
        MaintainingSecurity_Other_Considerations,

        LocalBackups,
        LocalBackups_Overview,
        /// <summary>
        /// MakingaBackup (332) and LocalBackups (330) are also reached through the two backup
        /// aliases near the end of the enum.
        /// </summary>
        MakingaBackup,
        RestoringaProject,

        ConnectingtoanRTU,
        ConnectingtoanRTU_Cables,

        LANPortSetup,

        ConnectionParameters,

        Discovery,
        Discovery_Ethernet,
        Discovery_Serial,

        RTURestart,

        FactoryReset,
        /// <summary>
        /// The double underscore stands in for the punctuation in the page title, so the two
        /// hardware versions have separate pages.
        /// </summary>
        FactoryReset_CP_30_MC_31__Version_2_Hardware,
        FactoryReset_CP_30_MC_31__Version_1_Hardware_or_Old_Firmware,

        Download,
        Download_Overview,
        DownloadingConfigurations,
        DownloadingConfigurations_Firmware_Compatibility,
        DownloadingConfigurations_Connection,
        DownloadingConfigurations_Main_CP_30_Ethernet_port,
        DownloadingConfigurations_Other_CP_30_Ethernet_ports,
        DownloadingConfigurations_Other_connection_options,
        DownloadingConfigurations_Download,
        DownloadingConfigurations_Reconnection,
        DownloadingConfigurations_Downloading_via_a_SCADA_system,

        DownloadingFirmware,
        DownloadingFirmware_Overview,
        DownloadingFirmware_Connection,
        DownloadingFirmware_Download,
        DownloadingFirmware_Upgrading_Redundant_Processor_Systems,
        DownloadingFirmware_Downloading_firmware_via_SCADA,

        // Viewing Data
        ViewingData,
        ViewingData_Status,
        EventLogs,
        EventLogs_Viewing_Event_Logs,
        EventLogs_Event_Log_Buttons,
        EventLogs_Event_Log_Parameters,
        EventLogs_Event_Log_Filter,

        WebInterface,
        WebInterface_Overview,
        WebInterface_Using_the_Web_Interface,
        WebInterface_RTU_Status,
        WebInterface_ISaGRAF_Variables,
        WebInterface_RTU_Configuration,

        RTUTimeZone,

        Communications,
        Communications_Comms_Analyzer,
        /// <summary>
        /// Communications_Overview (378) follows Comms_Analyzer, and Communications_Overview_2
        /// (381) follows Wireshark. The flat enum has no third level, so only order shows which
        /// section each overview sits under.
        /// </summary>
        Communications_Overview,
        Communications_Using_Comms_Analyzer,
        Communications_Wireshark,
        Communications_Overview_2,
        Communications_Snooping,
        Communications_Using_Wireshark,

        Appendices,
        Appendices_Glossary,
        CreatingVariablesUsingExcel,
        CreatingVariablesUsingExcel_Exporting_Variables,
        CreatingVariablesUsingExcel_Importing_Variables,
        CreatingVariablesUsingExcel_Spreadsheet_Format,
        CreatingVariablesUsingExcel_Spreadsheet_Parameters,
        ProtocolSupport,
        ProtocolSupport_Modbus_Slave,
        ProtocolSupport_Modbus_Master,
        ProtocolSupport_DNP3_Master_and_Slave,
                      
        // RTUVariables
        RTUVariables,
        RTUVariables_Kingfisher_PLUS_Modular_RTU_I_O_Modules,
        RTUVariables_AI_1_or_AI_4,
        RTUVariables_AI_10,
        RTUVariables_AO_2,
        RTUVariables_AO_3,
        RTUVariables_DI_1,
        RTUVariables_DI_5,
        RTUVariables_DI_10,
        RTUVariables_DO_1,
        RTUVariables_DO_2_DO_5_DO_6,
        RTUVariables_IO_2,
        RTUVariables_IO_3,
        RTUVariables_IO_4,
        RTUVariables_IO_5,
        RTUVariables_PS_1x_or_PS_2x,
        RTUVariables_Kingfisher_Register_Variables,
        RTUVariables_Modbus_Variables,
        RTUVariables_DNP3_Variables,
        RTUVariables_DNP3_Internal_Indication_Register,
        /// <summary>
        /// This name and the fourteen after it are each assigned an existing member, so none of
        /// them gets a new value; Dictionaries equals Dictionary (100). Such names compare equal to
        /// their targets. When two names share a value, Enum.ToString and Enum.GetName may return
        /// either one, so code that turns a value back into text cannot count on getting the alias.
        /// </summary>
        Dictionaries = Dictionary,
        CommunicationsPorts = Ports,
        ModbusOverview = Protocols_Modbus,
        NtpOverview = Protocols_NTP,
        DnpOverviewSlave = Protocols_DNP3,
        /// <summary>
        /// Each alias refers to its target by name. When members are inserted above and the
        /// implicit values shift, the alias keeps pointing at the same member.
        /// </summary>
        CP30_config_dialog = ModuleProperties_CP_30,
        ModuleConfiguration = ModuleProperties,
        RtuPropertiesSettingsTab = RTUProperties,
        IsaGrafEditVariables = AddingVariables,
        IsaGrafNewVariable = AddingVariables_Creating_a_Single_Variable,
        IsaGrafVariablesMulti = AddingVariables_Creating_Multiple_Variables,
        Users_UsersAndRoles_AddingANewRole = ManagingRoles_Adding_a_Role,
        Users_UsersAndRoles_AddingANewUser = ManagingUsers_Adding_a_User,
        Zalnemex_BackupModule_Reference_LocalBackups = LocalBackups,
        Zalnemex_BackupModule_Reference_Backups = MakingaBackup,
        /// <summary>
        /// AdvancedModeProtocols is set to the literal 411 rather than to a member. It does not
        /// move when members above are added or removed, while their values do. The members after
        /// it count on from it: 412, 413 and so on.
        /// </summary>
        AdvancedModeProtocols = 411,
        /// <summary>
        /// Card_Configuration_Digital_Input_Dictionary is 412, and each following name adds one, so
        /// webLogging at the end is 431. Adding a member inside this block renumbers every member
        /// below it.
        /// </summary>
        Card_Configuration_Digital_Input_Dictionary,
        Card_Configuration_Input_Counter,
        Card_Configuration_Low_Level_Analogue_Input,
        Card_Configuration_PCM,
        Card_Configuration_Wide_Analogue_Input,
        Card_Configuration_Wide_Digital_Input,
        FtpOverview,
        /// <summary>
        /// This block is in ordinal name order, so Index, Preface and UserGuide sit here rather
        /// than near the top. They take their values from this position: 419, 421 and 426.
        /// </summary>
        Index,
        PS11_Power_Supply_Card_Configuration,
        Preface,
        PriorityAlarms,
        ProtocolsMiscOther,
        /// <summary>
        /// SUPPORT_DIRECT_MAIN_FORM_HELP and Users_DesecuringTheProject contain underscores, but no
        /// SUPPORT or Users member is declared. The parent-and-section reading of an underscore
        /// holds only where the parent exists as a member.
        /// </summary>
        SUPPORT_DIRECT_MAIN_FORM_HELP,
        TheMainScreen_Create,
        UserGuide,
        Users_DesecuringTheProject,
        Wide_Digital_Output,
        XmgOverview,
        /// <summary>
        /// projectWebPage and webLogging start in lower case and come last, because ordinal order
        /// places lower case after upper case. They must still be matched exactly as written.
        /// </summary>
        projectWebPage,
        webLogging
   }
}
