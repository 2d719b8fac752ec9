/*
 * Stand-in for the LumenWorks CSV reader (LumenWorks.Framework.IO.Csv), which no package registry
 * here serves. It holds only the members that CdrCmrCsvFileReader calls and hands the parsing of
 * quoted, comma-separated fields on to .NET Framework's TextFieldParser.
 */
using System;
using System.IO;
using Microsoft.VisualBasic.FileIO;

namespace LumenWorks.Framework.IO.Csv
{
    public enum MissingFieldAction { ParseError, ReplaceByEmpty }

    public class CsvReader : IDisposable
    {
        private readonly TextFieldParser _parser;
        private string[] _headers;
        private string[] _record;

        public CsvReader(TextReader reader, bool hasHeaders)
        {
            _parser = new TextFieldParser(reader) { TextFieldType = FieldType.Delimited, HasFieldsEnclosedInQuotes = true };
            _parser.SetDelimiters(",");
            _headers = hasHeaders && !_parser.EndOfData ? _parser.ReadFields() : new string[0];
        }

        public MissingFieldAction MissingFieldAction { get; set; }

        public string[] GetFieldHeaders()
        {
            return _headers;
        }

        public bool ReadNextRecord()
        {
            _record = _parser.EndOfData ? null : _parser.ReadFields();
            return _record != null;
        }

        /// <summary>The current record's field under the named header.</summary>
        public string this[string field]
        {
            get
            {
                int index = Array.IndexOf(_headers, field);
                if (index < 0)
                    throw new ArgumentException("No such field: " + field);
                if (index < _record.Length)
                    return _record[index];
                if (MissingFieldAction == MissingFieldAction.ReplaceByEmpty)
                    return string.Empty;
                throw new InvalidDataException("The record has no field " + field);
            }
        }

        public void Dispose()
        {
            _parser.Close();
        }
    }
}
