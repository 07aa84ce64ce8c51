/*
 * Parses the decimal text written by GTPsfKeySyncToStringConverter back into GTPsfSyncType.
 */
using System;
using AutoMapper;
using Api.Enums.SUT;
using Shared.Extensions;

namespace GARDENOR.Shared.DB.DTO.Config
{
    public class GTStringToPsfKeySncEnumConverter : ITypeConverter<string, GTPsfSyncType>
    {
        public GTPsfSyncType Convert(string source, GTPsfSyncType destination, ResolutionContext context)
        {
            if (source.IsEmpty()) return GTPsfSyncType.Inherit;

            try
            {
                // Text such as "abc", or a number beyond int range, throws and becomes Inherit; a
                // parsed number is cast without checking that it names a member.
                return (GTPsfSyncType)int.Parse(source);
            }
            catch (Exception e)
            {
                return GTPsfSyncType.Inherit;
            }
        }
    }
}
