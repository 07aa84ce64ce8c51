/*
 * Builds an AutoMapper IMapper that translates between database entity classes and their DTO
 * counterparts, along with the enum and scalar conversions those classes need. The first group of
 * registrations pairs a scalar or enum type with a custom type converter. AutoMapper applies that
 * converter wherever a member of the source type is mapped onto a member of the destination type,
 * including inside the entity and DTO maps. The entity and DTO maps that follow have no member
 * configuration, so they rely on AutoMapper's name-based member matching. Each call builds a fresh
 * configuration and mapper, and nothing is cached here.
 */
using Api.Enums.SUT; using AutoMapper; using GARDENOR.Shared.DB.DTO.Config; using Shared.DB.DTO; using Shared.DB.Enums; using Shared.DB.Model; using Shared.Enums.SUT;
namespace GARDENOR.Shared.DB.DTO
{
    /// <summary>
    /// Holds no state: the mapper that Configure returns is the only thing a caller keeps.
    /// </summary>
    public static class GTAutoMapperConfiguration
    {
        /// <summary>
        /// Creates a new MapperConfiguration on every call, so calling it twice yields two
        /// independent configurations and mappers.
        /// </summary>
        public static IMapper Configure()
        {
            // Every map must be registered inside this one lambda, because the configuration is
            // built from it in a single pass.
            var config = new MapperConfiguration(cfg =>
            {
                // ConvertUsing replaces AutoMapper's own conversion for the whole type pair, so a
                // string member mapped onto a GTYesNo member goes through this converter instead
                // of built-in enum name parsing.
                cfg.CreateMap<string, GTYesNo>()
                .ConvertUsing(new GTStringToYesNoEnumConverter());
                // String to bool is registered in this direction only; no bool-to-string converter
                // appears in this configuration.
                cfg.CreateMap<string, bool>()
                .ConvertUsing(new GTStringToBoolEnumConverter());
                cfg.CreateMap<GTYesNo, string>()
                .ConvertUsing(new GTYesNoEnumToStringConverter());
                // GTYesNo has two source forms, string and short?, and two matching reverse forms.
                // AutoMapper picks the converter by the declared type of the member being read, so
                // a short? member and a string member can both end up as GTYesNo.
                cfg.CreateMap<short?, GTYesNo>()
                .ConvertUsing(new GTShortToYesNoEnumConverter());
                cfg.CreateMap<GTYesNo, short?>()
                .ConvertUsing(new GTYesNoEnumToShortConverter());
                cfg.CreateMap<GTTbxSearchMode, string>()
                .ConvertUsing(new GTTbxSearchModeEnumToStringConverter());
                cfg.CreateMap<string, GTTbxSearchMode>()
                .ConvertUsing(new GTStringToTbxSearchModeEnumConverter());
                cfg.CreateMap<GTSutWcContextType, string>()
                .ConvertUsing(new GTSutWcContextTypeEumToStringConverter());
                cfg.CreateMap<string, GTSutWcContextType>()
                .ConvertUsing(new GTStringToGtSutWcContextTypeEnumConverter());
                cfg.CreateMap<GTDisplayProjects, string>()
                .ConvertUsing(new GTDisplayProjectsEumToStringConverter());
                cfg.CreateMap<string, GTDisplayProjects>()
                .ConvertUsing(new GTStringToGtDisplayProjectsEnumConverter());
                // GTSyncCronType is read only from int but is written to both string and int. No
                // string-to-GTSyncCronType map is registered, so the string form is one-way.
                cfg.CreateMap<int, GTSyncCronType>()
                .ConvertUsing(new GTIntToSyncCronTypeConverter());
                cfg.CreateMap<GTSyncCronType, string>()
                .ConvertUsing(new GTSyncCronTypeToStringConverter());
                cfg.CreateMap<GTSyncCronType, int>()
                .ConvertUsing(new GTSyncCronTypeToIntConverter());
                // The same int? source type feeds two different destination types. AutoMapper
                // chooses between these converters by the destination member's type, and each type
                // has its own converter back to int?.
                cfg.CreateMap<int?, RenneLioFileLocation>()
                .ConvertUsing(new GTIntToUiFileLocationConverter());
                cfg.CreateMap<int?, GTConfigFileLocation>()
                .ConvertUsing(new GTIntToConfigFileLocationConverter());
                cfg.CreateMap<RenneLioFileLocation, int?>()
                .ConvertUsing(new RenneLioFileLocationToIntConverter());
                cfg.CreateMap<GTConfigFileLocation, int?>()
                .ConvertUsing(new GTConfigFileLocationToIntConverter());
                // Access-group type, access type and status are carried as int, with one converter
                // per direction for each enum.
                cfg.CreateMap<GTAccessGroupType, int>()
                .ConvertUsing(new GTAccessGroupTypeEnumToIntConverter());
                cfg.CreateMap<int, GTAccessGroupType>()
                .ConvertUsing(new GTIntToAccessGroupTypeEnumConverter());
                cfg.CreateMap<GTAccessType, int>()
                .ConvertUsing(new GTAccessTypeEnumToIntConverter());
                cfg.CreateMap<int, GTAccessType>()
                .ConvertUsing(new GTIntToAccessTypeEnumConverter());
                cfg.CreateMap<GTGardenorStatus, int>()
                .ConvertUsing(new GTGardenorStatusEnumToIntConverter());
                cfg.CreateMap<int, GTGardenorStatus>()
                .ConvertUsing(new GTIntToGardenorStatusConverter());
                cfg.CreateMap<GTPsfSyncType, string>()
                .ConvertUsing(new GTPsfKeySyncToStringConverter());
                cfg.CreateMap<string, GTPsfSyncType>()
                .ConvertUsing(new GTStringToPsfKeySncEnumConverter());
                cfg.CreateMap<int, GTPsfAggregationType>()
                .ConvertUsing(new GTIntToPsfAggregationTypeConverter());
                cfg.CreateMap<GTPsfAggregationType, int>()
                .ConvertUsing(new GTPsfAggregationTypeToIntConverter());
                // Both license-server behaviour enums round-trip through long?, with a separate
                // converter for each enum and each direction.
                cfg.CreateMap<GTPtcBackupLicServerBehavior, long?>()
                .ConvertUsing(new GTPtcBackupLicServerBehaviorToLongConverter());
                cfg.CreateMap<GTPtcLicServerBehavior, long?>()
                .ConvertUsing(new GTPtcLicServerBehaviorToLongConverter());
                cfg.CreateMap<long?, GTPtcLicServerBehavior>()
                .ConvertUsing(new GTLongToPtcLicServerBehavior());
                cfg.CreateMap<long?, GTPtcBackupLicServerBehavior>()
                .ConvertUsing(new GTIntToPtcBackupLicServerBehaviorConverter());
                // From here on, each destination property is filled from the source property with
                // the same name, or from a flattened name. Members whose types differ are
                // converted by the converters registered above. Each pair is declared twice, once
                // for each direction, rather than with ReverseMap, so a change to one direction
                // does not affect the other.
                cfg.CreateMap<GTSyncServer, GTSyncServerDto>();
                cfg.CreateMap<GTSyncServerDto, GTSyncServer>();
                cfg.CreateMap<GTSyncServerEnvRelationDto, GTSyncServerEnvRelation>();
                cfg.CreateMap<GTSyncServerEnvRelation, GTSyncServerEnvRelationDto>();
                cfg.CreateMap<GTTblComputer, GTTblComputerDto>();
                cfg.CreateMap<GTTblComputerDto, GTTblComputer>();
                cfg.CreateMap<GTTblComputergroupDto, GTTblComputerGroup>();
                cfg.CreateMap<GTTblComputerGroup, GTTblComputergroupDto>();
                // The class names differ here (GTTblProject and GTCreoProjectDto), but only member
                // names decide how properties are matched.
                cfg.CreateMap<GTTblProject, GTCreoProjectDto>();
                cfg.CreateMap<GTCreoProjectDto, GTTblProject>();
                cfg.CreateMap<GTTblProjectDetailsComputerDto, GTTblProjectDetailsComputer>();
                cfg.CreateMap<GTTblProjectDetailsComputer, GTTblProjectDetailsComputerDto>();
                cfg.CreateMap<GTTblProjectDetailsUser, GTTblProjectDetailsUserDto>();
                cfg.CreateMap<GTTblProjectDetailsUserDto, GTTblProjectDetailsUser>();
                cfg.CreateMap<GTTblProjectEnvAdd, GTTblProjectEnvAddDto>();
                cfg.CreateMap<GTTblProjectEnvAddDto, GTTblProjectEnvAdd>();
                cfg.CreateMap<GTTblProjectGroupDto, GTTblProjectGroup>();
                cfg.CreateMap<GTTblProjectGroup, GTTblProjectGroupDto>();
                cfg.CreateMap<GTTblProjectGroupDetails, GTTblProjectGroupDetailsDto>();
                cfg.CreateMap<GTTblProjectGroupDetailsDto, GTTblProjectGroupDetails>();
                cfg.CreateMap<GTTblProjectRights, GTTblProjectRightsDto>();
                cfg.CreateMap<GTTblProjectRightsDto, GTTblProjectRights>();
                cfg.CreateMap<GTTblSystemEnvDto, GTTblSystemEnv>();
                cfg.CreateMap<GTTblSystemEnv, GTTblSystemEnvDto>();
                cfg.CreateMap<GTTblUser, GTTblUserDto>();
                cfg.CreateMap<GTTblUserDto, GTTblUser>();
                cfg.CreateMap<GTTblSystemEnvAddDto, GTTblSystemEnvAdd>();
                cfg.CreateMap<GTTblSystemEnvAdd, GTTblSystemEnvAddDto>();
                cfg.CreateMap<GTTblUserGroup, GTTblUserGroupDto>();
                cfg.CreateMap<GTTblUserGroupDto, GTTblUserGroup>();
                cfg.CreateMap<GARDENORLicServerDto, GARDENORLicServer>();
                cfg.CreateMap<GARDENORLicServer, GARDENORLicServerDto>();
                cfg.CreateMap<GTRightGroups, GTRightGroupsDto>();
                cfg.CreateMap<GTRightGroupsDto, GTRightGroups>();
                cfg.CreateMap<GTRightRightGroupAssociation, GTRightRightGroupAssociationDto>();
                cfg.CreateMap<GTRightRightGroupAssociationDto, GTRightRightGroupAssociation>();
                cfg.CreateMap<GTUserRightGroupAssociation, GTUserRightGroupAssociationDto>();
                cfg.CreateMap<GTUserRightGroupAssociationDto, GTUserRightGroupAssociation>();
                cfg.CreateMap<GTUnit, GTUnitDto>();
                cfg.CreateMap<GTUnitDto, GTUnit>();
                cfg.CreateMap<GTShadowUserDto, GTShadowUser>();
                cfg.CreateMap<GTShadowUser, GTShadowUserDto>();
                cfg.CreateMap<GTLdapQuery, GTLdapQueryDto>();
                cfg.CreateMap<GTLdapQueryDto, GTLdapQuery>();
                cfg.CreateMap< GTTblAccessGroupDto , GTTblAccessGroup >();
                cfg.CreateMap< GTTblAccessGroup, GTTblAccessGroupDto >();
                cfg.CreateMap<GTTblAccessGroupUsageDto, GTTblAccessGroupUsage>();
                cfg.CreateMap< GTTblAccessGroupUsage, GTTblAccessGroupUsageDto >();
                cfg.CreateMap<GTTblAccessGroupMemberDto, GTTblAccessGroupMember>();
                cfg.CreateMap< GTTblAccessGroupMember, GTTblAccessGroupMemberDto >();
                cfg.CreateMap<GTTblGardenorStatusDto, GTTblGardenorStatus>();
                cfg.CreateMap< GTTblGardenorStatus, GTTblGardenorStatusDto>();
                cfg.CreateMap< GTTblCreoLicFiles, GTCreoLicFilesDto >();
                cfg.CreateMap<GTCreoLicFilesDto, GTTblCreoLicFiles>();
                cfg.CreateMap< GTTblCreoLicServer, GTCreoLicServerDto>();
                cfg.CreateMap<GTCreoLicServerDto, GTTblCreoLicServer>();
                cfg.CreateMap< GTTblPsfFileAggregation, GTTblPsfFileAggregationDto >();
                cfg.CreateMap< GTTblPsfFileAggregationDto , GTTblPsfFileAggregation>();
                cfg.CreateMap< GTFreeStyleProjectDto, GTTblFreeStyleProject >();
                cfg.CreateMap< GTTblFreeStyleProject, GTFreeStyleProjectDto >();
                cfg.CreateMap<GTSyncServerUsage, GTSyncServerUsageDto >();
                cfg.CreateMap<GTSyncServerUsageDto, GTSyncServerUsage>();
                cfg.CreateMap< GTTblProjectGrouping, GTProjectGroupingDto >();
                cfg.CreateMap< GTProjectGroupingDto, GTTblProjectGrouping >();
                cfg.CreateMap<GTTblCustomProjectGroupAssociation, GTTblCustomProjectGroupAssociationDto>();
                cfg.CreateMap< GTTblCustomProjectGroupAssociationDto, GTTblCustomProjectGroupAssociation >();
                // This is another pair with unrelated class names, and matching again depends only
                // on the members' names.
                cfg.CreateMap< GTMultiUnitAggregationDto, GTTblMultiUnitUnit  >();
                cfg.CreateMap<GTTblMultiUnitUnit, GTMultiUnitAggregationDto>();
            });
            // Turns the finished configuration into the mapper; no further maps can be added to it
            // after this point.
            return config.CreateMapper();
        }
    }
}
