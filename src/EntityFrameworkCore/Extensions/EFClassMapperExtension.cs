/*
 * Lets a DapperExtensions class mapper read the table name that an entity type declares with the
 * data-annotations Table attribute. A mapper constructor can then call it as
 * this.GetTableName(typeof(X)).
 */
using DapperExtensions.Mapper;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Reflection;

namespace EntityFrameworkCore.Extensions
{
    /// <summary>
    /// ClassMapper类扩展
    /// </summary>
    public static class EFClassMapperExtension
    {
        /// <summary>
        /// 获取表名
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="classMapper"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetTableName<T>(this ClassMapper<T> classMapper, Type type) where T : class
        {
            // Only the type argument is inspected; the mapper instance and T serve just to make
            // this an extension callable from inside a mapper.
            TableAttribute attribute = type.GetCustomAttribute<TableAttribute>();
            // A type without a Table attribute yields an empty string rather than null.
            return attribute?.Name ?? string.Empty;
        }
    }
}
