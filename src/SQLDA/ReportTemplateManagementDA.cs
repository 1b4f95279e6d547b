/*
 * Reads and writes report templates and their ordered components through stored procedures in the
 * trm schema. It translates between the contract enumerations that callers use and the database
 * enumerations whose integer values are stored in the rows. Each read method runs a command, walks
 * an IDataReader row by row, converts columns with Utility helpers and passes each type, section
 * and element id through a private Map method; a null from a Map method becomes an exception.
 * Insert and update first turn the template's component list into a DataTable sent as one
 * structured parameter, so mapping failures surface before the database is called. Failures inside
 * each public method's try block are rethrown as a DataAccessException with the original as its
 * inner exception, and the four read methods call DBEncore.Disconnect in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Encore.ReportTemplateManagement.Contract;
using Encore.ReportTemplateManagement.Contract.DataContainers;
using Encore.ReportTemplateManagement.Contract.Enumerations;
using Encore.SqlServer.Contract;
using Encore.Utilities;
using EncoreExceptions = Encore.Exception;

namespace Encore.ReportTemplateManagement.SQLDA
{
  /// <summary>
  /// Class to hold the data access methods for the Report
  /// Template Management operations
  /// </summary>
  internal class ReportTemplateManagementDA : DALBase, IReportTemplateManagementDA
  {
    /// <summary>
    /// Gets the templates by user.
    /// </summary>
    /// <param name="userId">The user id.</param>
    /// <param name="officeId">The office id.</param>
    /// <param name="companyId">The company id.</param>
    public IList<ReportTemplateDC> GetTemplatesByUser( int userId, int officeId, int companyId )
    {
      // Created before the try, so an empty list is returned when the procedure yields no rows; if
      // any row fails, the exception leaves the method and the partly filled list is never
      // returned.
      IList<ReportTemplateDC> templates = new List<ReportTemplateDC>();

      try
      {
        using ( ISqlCommandWrapper command = DBEncore.CreateCommand( "trm.GetAvailableReportTemplatesByUser" ) )
        {
          // The three ids are passed as int parameters; which templates they select is decided
          // inside the stored procedure, not here.
          command.AddInParameter("@UserId", SqlDbType.Int, userId);
          command.AddInParameter("@CompanyID", SqlDbType.Int, companyId);
          command.AddInParameter("@OfficeID", SqlDbType.Int, officeId);

          using ( IDataReader reader = DBEncore.GetDataReader( command ) )
          {
            // One ReportTemplateDC is built per row, in the order the procedure returns them; no
            // sorting or duplicate removal happens here.
            while ( reader.Read() )
            {
              ReportTemplateDC template = new ReportTemplateDC();

              template.CompanyID = Utility.GetSafeNullableInt(reader["CompanyID"]);
              template.CreatedBy = Utility.GetSafeNullableInt(reader["CreatedBy"]);
              // Deleted is copied as read, so templates flagged as deleted still appear in the
              // list if the procedure returns them.
              template.Deleted = Utility.GetSafeBoolean(reader["Deleted"]);
              template.OfficeID = Utility.GetSafeNullableInt(reader["OfficeID"]);
              template.TemplateID = Utility.GetSafeNullableInt(reader["ReportTemplateID"]);
              template.TemplateName = Utility.GetSafeString(reader["Name"]);
              // The integer is cast straight to the enum. C# does not check such casts, so a value
              // like 99 that names no ReportDBTemplateType member passes through here and is
              // caught by the mapping on the next line, which returns null for it.
              ReportDBTemplateType dbType= (ReportDBTemplateType)Utility.GetSafeInt( reader["ReportTemplateTypeID"] );
              ReportTemplateType? typeMapped = MapDBTemplateTypeToContractTemplateType( dbType );
              if ( typeMapped.HasValue )
              {
                template.TemplateType = typeMapped.Value;
              }
              else
              {
                // Thrown inside the try, so it is caught below and rethrown as a
                // DataAccessException with this exception inside; the reader and command are
                // disposed by their using blocks on the way out.
                throw new System.Exception( string.Format( "Unable to map database report template type to contract report template type, typeID: {0}", (int)dbType ) );
              }

              templates.Add( template );
            }
          }
        }
      }
      catch ( System.Exception ex )
      {
        // Every failure in the try, whether from the database, a column read or a type mapping, is
        // reported under this one message, with the original kept as the inner exception.
        throw new EncoreExceptions.DataAccessException( "Could not retrieve Templates by UserId", ex );
      }
      finally
      {
        // Runs after both success and failure, so the connection is released even when the reader
        // loop throws; by then the using blocks have already disposed the reader and command.
        DBEncore.Disconnect();
      }

      return templates;
    }

    /// <summary>
    /// Gets the templates by Id
    /// </summary>
    /// <param name="id">The template id.</param>
    public ReportTemplateDC GetTemplateByID( int id )
    {
      // Stays null when the procedure returns no row, so callers must check for null rather than
      // expect an exception for an unknown id.
      ReportTemplateDC template = null;

      try
      {
        using ( ISqlCommandWrapper command = DBEncore.CreateCommand( "trm.GetReportTemplateByReportTemplateId" ) )
        {
          command.AddInParameter("@ReportTemplateId", SqlDbType.Int, id);

          using ( IDataReader reader = DBEncore.GetDataReader( command ) )
          {
            // Only the first row is read; any further rows from the procedure are ignored.
            if ( reader.Read() )
            {
              template = new ReportTemplateDC();

              template.CompanyID = Utility.GetSafeNullableInt( reader["CompanyID"] );
              template.CreatedBy = Utility.GetSafeNullableInt( reader["CreatedBy"] );
              template.Deleted = Utility.GetSafeBoolean( reader["Deleted"] );
              template.OfficeID = Utility.GetSafeNullableInt( reader["OfficeID"] );
              // The id comes from the argument rather than from the ReportTemplateID column, which
              // this method does not read.
              template.TemplateID = id;
              template.TemplateName = Utility.GetSafeString( reader["Name"] );
              // Same unchecked cast as in GetTemplatesByUser; an undefined type id makes the
              // mapping below return null and the read fail.
              ReportDBTemplateType dbType = (ReportDBTemplateType)Utility.GetSafeInt( reader["ReportTemplateTypeID"] );
              ReportTemplateType? typeMapped = MapDBTemplateTypeToContractTemplateType( dbType );
              if ( typeMapped.HasValue )
              {
                template.TemplateType = typeMapped.Value;
              }
              else
              {
                throw new System.Exception( string.Format( "Unable to map database report template type to contract report template type, typeID: {0}", dbType ) );
              }

            }
          }
        }
      }
      catch ( System.Exception ex )
      {
        // A missing row is not an error here; only exceptions from the database, column reads or
        // the type mapping reach this wrapper.
        throw new EncoreExceptions.DataAccessException( "Could not retrieve Template by Id", ex );
      }
      finally
      {
        DBEncore.Disconnect();
      }

      // Returned only after Disconnect has run in the finally block.
      return template;
    }

    /// <summary>
    /// Maps the contract component type to the DB component type
    /// </summary>
    private static ReportDBComponentType? MapContractComponentTypeToDBComponentType( ReportComponentType contractComponentType )
    {
      // There is no default case, so any ReportComponentType value outside Summary, Daily and
      // Internal leaves the result null, meaning no database type exists for it.
      ReportDBComponentType? dbComponentType = null;

      switch ( contractComponentType )
      {
        case ReportComponentType.Summary:
          dbComponentType = ReportDBComponentType.Summary;
          break;
        case ReportComponentType.Daily:
          dbComponentType = ReportDBComponentType.Daily;
          break;
        case ReportComponentType.Internal:
          dbComponentType = ReportDBComponentType.Internal;
          break;
      }

      return dbComponentType;
    }
    /// <summary>
    /// Reverse of MapContractComponentTypeToDBComponentType. Returns null for database values outside
    /// Summary, Daily and Internal.
    /// </summary>
    private static ReportComponentType? MapDBComponentTypeToContractComponentType( ReportDBComponentType dbComponentType )
    {
      ReportComponentType? contractComponentType = null;

      // Values reach this switch from an unchecked int-to-enum cast in the readers, so this is
      // where undefined database component type ids are detected.
      switch ( dbComponentType )
      {
        case ReportDBComponentType.Summary:
          contractComponentType = ReportComponentType.Summary;
          break;
        case ReportDBComponentType.Daily:
          contractComponentType = ReportComponentType.Daily;
          break;
        case ReportDBComponentType.Internal:
          contractComponentType = ReportComponentType.Internal;
          break;
      }

      return contractComponentType;
    }


    /// <summary>
    /// Maps the Report section to DB Section
    /// </summary>
    private static ReportDBSectionType? MapReportSectionToDBSection( ReportSectionType contractSection )
    {
      // Null for any section outside Header, Detail and Footer; BuildReportComponentsDataTable
      // turns that null into an exception.
      ReportDBSectionType? dbSection = null;

      switch ( contractSection )
      {
        case ReportSectionType.Header:
          dbSection = ReportDBSectionType.Header;
          break;
        case ReportSectionType.Detail:
          dbSection = ReportDBSectionType.Detail;
          break;
        case ReportSectionType.Footer:
          dbSection = ReportDBSectionType.Footer;
          break;
      }

      return dbSection;
    }
    /// <summary>
    /// Reverse of MapReportSectionToDBSection. Returns null for database values outside Header,
    /// Detail and Footer.
    /// </summary>
    private static ReportSectionType? MapDBSectionToReportSection( ReportDBSectionType dbSection )
    {
      ReportSectionType? contractSection = null;

      // Used by GetTemplateComponents on the raw ReportSectionTypeID value; a null here aborts the
      // whole read, not just one row.
      switch ( dbSection )
      {
        case ReportDBSectionType.Header:
          contractSection = ReportSectionType.Header;
          break;
        case ReportDBSectionType.Detail:
          contractSection = ReportSectionType.Detail;
          break;
        case ReportDBSectionType.Footer:
          contractSection = ReportSectionType.Footer;
          break;
      }

      return contractSection;
    }

    /// <summary>
    /// Maps the report elements in the two ReportElement enums
    /// </summary>
    private static ReportDBElement? MapContractElementToDBElement( ReportElement contractElement, ReportComponentType componentType )
    {
      // Most elements map one to one. Histogram, SummaryPressureGraph, Leak, PatientBreaths,
      // PeakFlow, TidalVolumeAndMinuteVentilation and SummaryPageBreak depend on componentType:
      // Summary selects the plain database value and Daily selects the Detail one. For any other
      // component type, such as Internal, those seven elements leave the result null, as does any
      // element missing from the switch.
      ReportDBElement? dbElement = null;

      switch ( contractElement )
      {
        case ReportElement.Pareto:
          dbElement = ReportDBElement.Pareto;
          break;
        case ReportElement.HoursOfUse:
          dbElement = ReportDBElement.HoursOfUse;
          break;
        case ReportElement.Histogram:
          // Example: Histogram with Daily gives DetailHistogram, with Summary gives Histogram, and
          // with Internal falls through both branches and gives null.
          if ( componentType == ReportComponentType.Summary )
          {
            dbElement = ReportDBElement.Histogram;
          }
          else if ( componentType == ReportComponentType.Daily )
          {
            dbElement = ReportDBElement.DetailHistogram;
          }
          break;
        case ReportElement.ModeSummary:
          dbElement = ReportDBElement.ModeSummary;
          break;
        case ReportElement.ComplianceSummary:
          dbElement = ReportDBElement.ComplianceSummary;
          break;
        case ReportElement.DeviceRxSettings:
          dbElement = ReportDBElement.DeviceRxSettings;
          break;
        case ReportElement.SummaryPressureGraph:
          if ( componentType == ReportComponentType.Summary )
          {
            dbElement = ReportDBElement.SummaryPressureGraph;
          }
          else if ( componentType == ReportComponentType.Daily )
          {
            dbElement = ReportDBElement.DetailPressureGraph;
          }
          break;
        case ReportElement.PatternsOfUse:
          dbElement = ReportDBElement.PatternsOfUse;
          break;
        case ReportElement.AHI:
          dbElement = ReportDBElement.AHI;
          break;
        case ReportElement.ClearAndObstructedAirwayIndicies:
          dbElement = ReportDBElement.ClearAndObstructedAirwayIndicies;
          break;
        case ReportElement.DeviceHumidificationSettings:
          dbElement = ReportDBElement.DeviceHumidificationSettings;
          break;
        case ReportElement.FlowLimitationAndVibratorySnoreIndices:
          dbElement = ReportDBElement.FlowLimitationAndVibratorySnoreIndices;
          break;
        case ReportElement.HypopneaAndRERAIndices:
          dbElement = ReportDBElement.HypopneaAndRERAIndices;
          break;
        case ReportElement.Leak:
          if ( componentType == ReportComponentType.Summary )
          {
            dbElement = ReportDBElement.Leak;
          }
          else if ( componentType == ReportComponentType.Daily )
          {
            dbElement = ReportDBElement.DetailLeak;
          }
          break;
        case ReportElement.PatientBreaths:
          if ( componentType == ReportComponentType.Summary )
          {
            dbElement = ReportDBElement.PatientBreaths;
          }
          else if ( componentType == ReportComponentType.Daily )
          {
            dbElement = ReportDBElement.DetailPatientBreaths;
          }
          break;
        case ReportElement.PeakFlow:
          if ( componentType == ReportComponentType.Summary )
          {
            dbElement = ReportDBElement.PeakFlow;
          }
          else if ( componentType == ReportComponentType.Daily )
          {
            dbElement = ReportDBElement.DetailPeakFlow;
          }
          break;
        case ReportElement.PercentOfNightInLargeLeak:
          dbElement = ReportDBElement.PercentOfNightInLargeLeak;
          break;
        case ReportElement.PercentOfNightInPeriodicBreathing:
          dbElement = ReportDBElement.PercentOfNightInPeriodicBreathing;
          break;
        case ReportElement.PressureSupport:
          dbElement = ReportDBElement.PressureSupport;
          break;
        case ReportElement.VibratorySnoreIndex:
          dbElement = ReportDBElement.VibratorySnoreIndex;
          break;
        case ReportElement.ApneaEventFlags:
          dbElement = ReportDBElement.ApneaEventFlags;
          break;
        case ReportElement.SleepTherapyFlags:
          dbElement = ReportDBElement.SleepTherapyFlags;
          break;
        case ReportElement.Oximetry:
          dbElement = ReportDBElement.Oximetry;
          break;
        case ReportElement.TidalVolumeAndMinuteVentilation:
          if ( componentType == ReportComponentType.Summary )
          {
            dbElement = ReportDBElement.TidalVolumeAndMinuteVentilation;
          }
          else if ( componentType == ReportComponentType.Daily )
          {
            dbElement = ReportDBElement.DetailTidalVolumeAndMinuteVentilation;
          }
          break;
        case ReportElement.VentilatorAlarms:
          dbElement = ReportDBElement.VentilatorAlarms;
          break;
        case ReportElement.VentilatorStats:
          dbElement = ReportDBElement.VentilatorStats;
          break;
        case ReportElement.SummaryPageBreak:
          if ( componentType == ReportComponentType.Summary )
          {
            dbElement = ReportDBElement.SummaryPageBreak;
          }
          else if ( componentType == ReportComponentType.Daily )
          {
            dbElement = ReportDBElement.DetailPageBreak;
          }
          break;
        case ReportElement.PatientAHI:
          dbElement = ReportDBElement.PatientAHI;
          break;
        case ReportElement.PatientHOU:
          dbElement = ReportDBElement.PatientHOU;
          break;
        case ReportElement.PatientMaskFit:
          dbElement = ReportDBElement.PatientMaskFit;
          break;
        case ReportElement.PatientHeader:
          dbElement = ReportDBElement.PatientHeader;
          break;
        case ReportElement.Header:
          dbElement = ReportDBElement.Header;
          break;
        case ReportElement.QRCode:
          dbElement = ReportDBElement.QRCode;
          break;
        case ReportElement.PatientReportFooter:
          dbElement = ReportDBElement.PatientReportFooter;
          break;
        case ReportElement.GenericReportFooter:
          dbElement = ReportDBElement.GenericReportFooter;
          break;
        case ReportElement.VentComplianceSummary:
          dbElement = ReportDBElement.VentComplianceSummary;
          break;
      }
      // A null result makes BuildReportComponentsDataTable throw, so one unmapped element blocks
      // the whole insert or update.
      return dbElement;
    }

    /// <summary>
    /// Converts a database element id read from ReportComponentID back to the contract element,
    /// returning null for any value not listed. Summary and Detail database pairs collapse into one
    /// contract element, so this mapping is many to one, and the plain contract name is returned
    /// even for a Daily component.
    /// </summary>
    private static ReportElement? MapDBElementToContractElement( ReportDBElement dbElement )
    {
      ReportElement? contractElement = null;

      switch ( dbElement )
      {
        case ReportDBElement.Pareto:
          contractElement = ReportElement.Pareto;
          break;
        case ReportDBElement.HoursOfUse:
          contractElement = ReportElement.HoursOfUse;
          break;
        case ReportDBElement.Histogram:
        // The Summary and Detail database variants both map back to one contract element. The
        // Summary or Daily distinction survives only through the component's Type, which
        // GetTemplateComponents reads from ReportComponentTypeID. MapContractElementToDBElement
        // uses that Type to pick the variant again when saving.
        case ReportDBElement.DetailHistogram:
            contractElement = ReportElement.Histogram;
          break;
        case ReportDBElement.ModeSummary:
          contractElement = ReportElement.ModeSummary;
          break;
        case ReportDBElement.ComplianceSummary:
          contractElement = ReportElement.ComplianceSummary;
          break;
        case ReportDBElement.DeviceRxSettings:
          contractElement = ReportElement.DeviceRxSettings;
          break;
        // As with Histogram, the Detail variant also returns SummaryPressureGraph, whose name says
        // Summary even when the component is Daily.
        case ReportDBElement.SummaryPressureGraph:
        case ReportDBElement.DetailPressureGraph:
          contractElement = ReportElement.SummaryPressureGraph;
          break;
        case ReportDBElement.PatternsOfUse:
          contractElement = ReportElement.PatternsOfUse;
          break;
        case ReportDBElement.AHI:
          contractElement = ReportElement.AHI;
          break;
        case ReportDBElement.ClearAndObstructedAirwayIndicies:
          contractElement = ReportElement.ClearAndObstructedAirwayIndicies;
          break;
        case ReportDBElement.DeviceHumidificationSettings:
          contractElement = ReportElement.DeviceHumidificationSettings;
          break;
        case ReportDBElement.FlowLimitationAndVibratorySnoreIndices:
          contractElement = ReportElement.FlowLimitationAndVibratorySnoreIndices;
          break;
        case ReportDBElement.HypopneaAndRERAIndices:
          contractElement = ReportElement.HypopneaAndRERAIndices;
          break;
        // Leak, PatientBreaths, PeakFlow and TidalVolumeAndMinuteVentilation below follow the same
        // pattern: both database variants return the plain contract element.
        case ReportDBElement.Leak:
        case ReportDBElement.DetailLeak:
          contractElement = ReportElement.Leak;
          break;
        case ReportDBElement.PatientBreaths:
        case ReportDBElement.DetailPatientBreaths:
          contractElement = ReportElement.PatientBreaths;
          break;
        case ReportDBElement.PeakFlow:
        case ReportDBElement.DetailPeakFlow:
          contractElement = ReportElement.PeakFlow;
          break;
        case ReportDBElement.PercentOfNightInLargeLeak:
          contractElement = ReportElement.PercentOfNightInLargeLeak;
          break;
        case ReportDBElement.PercentOfNightInPeriodicBreathing:
          contractElement = ReportElement.PercentOfNightInPeriodicBreathing;
          break;
        case ReportDBElement.PressureSupport:
          contractElement = ReportElement.PressureSupport;
          break;
        case ReportDBElement.VibratorySnoreIndex:
          contractElement = ReportElement.VibratorySnoreIndex;
          break;
        case ReportDBElement.ApneaEventFlags:
          contractElement = ReportElement.ApneaEventFlags;
          break;
        case ReportDBElement.SleepTherapyFlags:
          contractElement = ReportElement.SleepTherapyFlags;
          break;
        case ReportDBElement.Oximetry:
          contractElement = ReportElement.Oximetry;
          break;
        case ReportDBElement.TidalVolumeAndMinuteVentilation:
        case ReportDBElement.DetailTidalVolumeAndMinuteVentilation:
          contractElement = ReportElement.TidalVolumeAndMinuteVentilation;
          break;
        case ReportDBElement.VentilatorAlarms:
          contractElement = ReportElement.VentilatorAlarms;
          break;
        case ReportDBElement.VentilatorStats:
          contractElement = ReportElement.VentilatorStats;
          break;
        // Both page break variants return SummaryPageBreak; for a Daily component, saving maps it
        // back to DetailPageBreak.
        case ReportDBElement.SummaryPageBreak:
        case ReportDBElement.DetailPageBreak:
          contractElement = ReportElement.SummaryPageBreak;
          break;
        case ReportDBElement.PatientAHI:
          contractElement = ReportElement.PatientAHI;
          break;
        case ReportDBElement.PatientHOU:
          contractElement = ReportElement.PatientHOU;
          break;
        case ReportDBElement.PatientMaskFit:
          contractElement = ReportElement.PatientMaskFit;
          break;
        case ReportDBElement.PatientHeader:
          contractElement = ReportElement.PatientHeader;
          break;
        case ReportDBElement.Header:
          contractElement = ReportElement.Header;
          break;
        case ReportDBElement.QRCode:
          contractElement = ReportElement.QRCode;
          break;
        case ReportDBElement.PatientReportFooter:
          contractElement = ReportElement.PatientReportFooter;
          break;
        case ReportDBElement.GenericReportFooter:
          contractElement = ReportElement.GenericReportFooter;
          break;
        case ReportDBElement.VentComplianceSummary:
          contractElement = ReportElement.VentComplianceSummary;
          break;
      }

      return contractElement;
    }


    /// <summary>
    /// Maps contract report template type to DB Report Template Type
    /// </summary>
    private static ReportDBTemplateType? MapContractTemplateTypeToDBTemplateType( ReportTemplateType contractTemplateType )
    {
      // The four template types map by name; any other value returns null, which InsertTemplate
      // and UpdateTemplate turn into an exception before the command is executed.
      ReportDBTemplateType? dbTemplateType = null;

      switch ( contractTemplateType )
      {
        case ReportTemplateType.System:
          dbTemplateType = ReportDBTemplateType.System;
          break;
        case ReportTemplateType.Company:
          dbTemplateType = ReportDBTemplateType.Company;
          break;
        case ReportTemplateType.Office:
          dbTemplateType = ReportDBTemplateType.Office;
          break;
        case ReportTemplateType.User:
          dbTemplateType = ReportDBTemplateType.User;
          break;
      }

      return dbTemplateType;
    }

    /// <summary>
    /// Maps the DB report template type to the contract report template tyupe
    /// </summary>
    private static ReportTemplateType? MapDBTemplateTypeToContractTemplateType( ReportDBTemplateType dbTemplateType )
    {
      // Used by both template readers; a null here aborts the whole read, not just the offending
      // row.
      ReportTemplateType? contractTemplateType = null;

      switch ( dbTemplateType )
      {
        case ReportDBTemplateType.System:
          contractTemplateType = ReportTemplateType.System;
          break;
        case ReportDBTemplateType.Company:
          contractTemplateType = ReportTemplateType.Company;
          break;
        case ReportDBTemplateType.Office:
          contractTemplateType = ReportTemplateType.Office;
          break;
        case ReportDBTemplateType.User:
          contractTemplateType = ReportTemplateType.User;
          break;
      }

      return contractTemplateType;
    }

    /// <summary>
    /// Builds the DataTable for the component list to pass to SP
    /// </summary>
    /// <param name="template">The template.</param>
    private static DataTable BuildReportComponentsDataTable( ReportTemplateDC template )
    {
      // Builds the rows for the structured @ReportComponentIDs parameter. A DataTable sent as a
      // table-valued parameter is matched to the database table type by column position, so the
      // order and types of these three columns must stay in step with the table type the
      // procedures expect.
      DataTable components = new DataTable();

      components.Columns.Add( "ReportComponentID", typeof( int ) );
      components.Columns.Add( "ReportSectionTypeID", typeof( int ) );
      // SortOrder is a byte column, so component orders are expected to lie between 0 and 255.
      components.Columns.Add( "SortOrder", typeof( byte ) );

      // A null ReportComponents list makes the foreach throw; an empty list gives a table with its
      // columns and no rows.
      foreach ( ReportComponentDC component in template.ReportComponents )
      {
        DataRow row = components.NewRow();
        // The element mapping needs the component Type because several elements have separate
        // Summary and Detail database ids; such an element with a Type like Internal leaves
        // dbComponent null.
        ReportDBElement? dbComponent = MapContractElementToDBElement( component.Component, component.Type );

        if ( dbComponent.HasValue )
        {
          // The enum's integer value is what the database receives as ReportComponentID.
          row["ReportComponentID"] = (int)dbComponent.Value;
        }
        else
        {
          // Any single unmappable component aborts building the table, so a partial component list
          // is never sent.
          throw new System.Exception( "Unable to map contract report template elememt to database report template element." );
        }

        ReportDBSectionType? dbSection = MapReportSectionToDBSection( component.SectionType );
        if ( dbSection.HasValue )
        {
          row["ReportSectionTypeID"] = (int)dbSection.Value;
        }
        else
        {
          throw new System.Exception( "Unable to map report section type to database report section type." );
        }
        // The explicit cast keeps only the low byte; in the default unchecked context an Order of
        // 300 would be sent as 44, and a negative Order would also wrap.
        row["SortOrder"] = (byte)component.Order;

        components.Rows.Add( row );
      }

      return components;
    }

    /// <summary>
    /// Inserts the template.
    /// </summary>
    /// <param name="template">The template.</param>
    public bool InsertTemplate(ReportTemplateDC template)
    {
      // The null check sits outside the try, so this exception reaches the caller directly instead
      // of being wrapped in a DataAccessException.
      if (template == null)
      {
          throw new NullReferenceException("In InsertTemmplate method, the template pararmeter was null");
      }
      try
      {
        // The component table is built before the command, so a mapping failure throws before any
        // parameter is added or the database is called.
        DataTable components = BuildReportComponentsDataTable(template);
        using (ISqlCommandWrapper command = DBEncore.CreateCommand("trm.InsertReportTemplate"))
        {
          // CreatedBy is sent as the acting user; CreatedBy, CompanyID and OfficeID may be null on
          // the template and are passed to the command as they are.
          command.AddInParameter("@UserID", SqlDbType.Int, template.CreatedBy);
          command.AddInParameter("@Name", SqlDbType.NVarChar, template.TemplateName);
          ReportDBTemplateType? dbType = MapContractTemplateTypeToDBTemplateType(template.TemplateType);
          if (dbType.HasValue)
          {
            // The enum value itself is passed, with the parameter declared as SqlDbType.Int.
            command.AddInParameter("@ReportTemplateTypeID", SqlDbType.Int, dbType.Value);
          }
          else
          {
            throw new System.Exception(string.Format("Unable to map contract report template type to database report template type, typeID: {0}", template.TemplateType));
          }
          command.AddInParameter("@CompanyID", SqlDbType.Int, template.CompanyID);
          command.AddInParameter("@OfficeID", SqlDbType.Int, template.OfficeID);
          command.AddInParameter("@ReportComponentIDs", SqlDbType.Structured, components);
          // The procedure reports the new template's id through this output parameter, which is
          // read back only after execution.
          command.AddOutParameter("@ReportTemplateID", SqlDbType.Int);

          DBEncore.ExecuteNonQuery(command);
          // Writes the new id onto the caller's own template object, so after a successful insert
          // its TemplateID can be used with GetTemplateComponents or UpdateTemplate.
          template.TemplateID = Utility.GetSafeInt(command.GetParameterValue("@ReportTemplateID"));
        }
      }
      catch (System.Exception ex)
      {
        // The message uses TemplateID as it stands at failure time; if the failure happens before
        // the output parameter is read, that is whatever value the caller supplied.
        throw new EncoreExceptions.DataAccessException("Could not insert Report Template, TemplateId = " + template.TemplateID, ex);
      }

      // Success always returns true; every failure leaves by an exception rather than by returning
      // false.
      return true;
    }

    /// <summary>
    /// Updates the template.
    /// </summary>
    /// <param name="template">The template.</param>
    public void UpdateTemplate(ReportTemplateDC template)
    {
      // As in InsertTemplate, a null template is rejected outside the try and is not wrapped.
      if (template == null)
      {
          throw new NullReferenceException("In UpdateTemmplate method, the template pararmeter was null");
      }
      try
      {
        // The whole current component list is built and sent in one table on every update, with
        // the same mapping rules and failures as on insert.
        DataTable components = BuildReportComponentsDataTable(template);
        using (ISqlCommandWrapper command = DBEncore.CreateCommand("trm.UpdateReportTemplate"))
        {
          // The template is identified by TemplateID together with the user and company ids;
          // unlike InsertTemplate, no office id is sent.
          command.AddInParameter("@ReportTemplateID", SqlDbType.Int, template.TemplateID);
          command.AddInParameter("@UserID", SqlDbType.Int, template.CreatedBy);
          command.AddInParameter("@CompanyID", SqlDbType.Int, template.CompanyID);
          command.AddInParameter("@Name", SqlDbType.NVarChar, template.TemplateName);

          ReportDBTemplateType? dbType = MapContractTemplateTypeToDBTemplateType(template.TemplateType);
          if (dbType.HasValue)
          {
            command.AddInParameter("@ReportTemplateTypeID", SqlDbType.Int, dbType.Value);
          }
          else
          {
            throw new System.Exception(string.Format("Unable to map contract report template type to database report template type, typeID: {0}", template.TemplateType));
          }

          command.AddInParameter("@ReportComponentIDs", SqlDbType.Structured, components);

          // No result or output parameter is read, so the method gives no sign of how many rows
          // changed; only an exception signals failure.
          DBEncore.ExecuteNonQuery(command);
        }
      }
      catch (System.Exception ex)
      {
        throw new EncoreExceptions.DataAccessException("Could not update Report Template, TemplateId = " + template.TemplateID, ex);
      }
    }

    /// <summary>
    /// Deletes the template
    /// </summary>
    public void DeleteTemplate(int templateID, int userID, int companyID)
    {
      try
      {
        using (ISqlCommandWrapper command = DBEncore.CreateCommand("trm.DeleteReportTemplate"))
        {
          // The three ids are passed unchecked; what the procedure does with the user and company
          // ids is not visible here, and only an exception signals failure.
          command.AddInParameter("@UserID", SqlDbType.Int, userID);
          command.AddInParameter("@CompanyID", SqlDbType.Int, companyID);
          command.AddInParameter("@ReportTemplateID", SqlDbType.Int, templateID);

          DBEncore.ExecuteNonQuery(command);
        }
      }
      catch (System.Exception ex)
      {
        throw new EncoreExceptions.DataAccessException("Could not delete Report Template, TemplateId = " + templateID, ex);
      }
    }


    /// <summary>
    /// Gets the template components.
    /// </summary>
    /// <param name="templateId">The template id.</param>
    public IList<ReportComponentDC> GetTemplateComponents(int templateId)
    {
      // The names dictionary keyed by contract element is built once per call, before the reader
      // opens, and is used to fill TranslatedComponentName for each row.
      IList<ReportComponentDC> components = new List<ReportComponentDC>();
      Dictionary<ReportElement, string> translatedComponentNames = Utility.ConvertEnumToStringDictionary<ReportElement>();
      try
      {
        using ( ISqlCommandWrapper command = DBEncore.CreateCommand("trm.GetReportComponentsByTemplateID") )
        {
          command.AddInParameter("@ReportTemplateID", SqlDbType.Int, templateId);

          using ( IDataReader reader = DBEncore.GetDataReader( command ) )
          {
            while ( reader.Read() )
            {
              ReportComponentDC component = new ReportComponentDC();
              // Order comes from the stored SortOrder, unlike GetAllReportComponents, which
              // numbers rows itself.
              component.Order = Utility.GetSafeInt( reader["SortOrder"] );
              component.DateSupported = Utility.GetSafeBoolean( reader["IsDateSupported"] );

              // Each row passes through three mappings in turn: component type, section, then
              // element. The first one that returns null aborts the whole read.
              ReportDBComponentType dbType = (ReportDBComponentType)Utility.GetSafeInt( reader["ReportComponentTypeID"] );
              ReportComponentType? typeMapped = MapDBComponentTypeToContractComponentType( dbType );
              if ( typeMapped.HasValue )
              {
                component.Type = typeMapped.Value;
              }
              else
              {
                throw new System.Exception( string.Format( "Unable to map database report template section to contract report template section, sectionID: {0}", (int)dbType ) );
              }

              ReportDBSectionType dbSectionType = (ReportDBSectionType)Utility.GetSafeInt( reader["ReportSectionTypeID"] );
              ReportSectionType? sectionTypeMapped = MapDBSectionToReportSection( dbSectionType );
              if ( sectionTypeMapped.HasValue )
              {
                component.SectionType = sectionTypeMapped.Value;
              }
              else
              {
                throw new System.Exception( string.Format( "Unable to map database report section element to contract report element, elementID: {0}", (int)dbSectionType ) );
              }

              // The element id is read from ReportComponentID, the same column name
              // BuildReportComponentsDataTable writes on save.
              ReportDBElement dbElement = (ReportDBElement)Utility.GetSafeInt(reader["ReportComponentID"]);

              ReportElement? elementMapped = MapDBElementToContractElement(dbElement);

              if (elementMapped.HasValue)
              {
                component.Component = elementMapped.Value;

                components.Add(component);
              }
              else
              {
                throw new System.Exception(string.Format("Unable to map database report element to contract report element, elementID: {0}", (int)dbElement));
              }

              // Elements missing from the dictionary keep whatever TranslatedComponentName a new
              // ReportComponentDC holds.
              if (translatedComponentNames.ContainsKey(component.Component))
              {
                component.TranslatedComponentName = translatedComponentNames[component.Component];
              }
            }
          }
        }
      }
      catch ( System.Exception ex )
      {
        throw new EncoreExceptions.DataAccessException( string.Format( "Could not retrieve components for report template {0}", templateId ), ex );
      }
      finally
      {
        DBEncore.Disconnect();
      }

      // An empty list means either that the template has no stored components or that no such
      // template exists; the two cases are not told apart here.
      return components;
    }

    /// <summary>
    /// Lists every component the procedure returns. Order is a running counter starting at 1 in
    /// reader order, so three rows get 1, 2 and 3 regardless of any stored order. No section type
    /// or date-support flag is read; those keep whatever a new ReportComponentDC holds.
    /// </summary>
    public IList<ReportComponentDC> GetAllReportComponents()
    {
      IList<ReportComponentDC> components = new List<ReportComponentDC>();
      Dictionary<ReportElement, string> translatedComponentNames = Utility.ConvertEnumToStringDictionary<ReportElement>();
      try
      {
        using ( ISqlCommandWrapper command = DBEncore.CreateCommand( "trm.GetAllReportComponents" ) )
        {
          using ( IDataReader reader = DBEncore.GetDataReader( command ) )
          {
            // Declared inside the reader block, so numbering restarts at 1 on every call.
            int order = 1;

            while (reader.Read())
            {
              ReportComponentDC component = new ReportComponentDC();
              component.Order = order++;

              ReportDBComponentType dbType = (ReportDBComponentType)Utility.GetSafeInt( reader["ReportComponentTypeID"] );
              ReportComponentType? typeMapped = MapDBComponentTypeToContractComponentType( dbType );
              if ( typeMapped.HasValue )
              {
                component.Type = typeMapped.Value;
              }
              else
              {
                throw new System.Exception( string.Format( "Unable to map database report template section to contract report template section, sectionID: {0}", (int)dbType ) );
              }

              // Detail and Summary database variants collapse into one contract element, so two
              // rows can produce components with the same Component value, told apart only by
              // their Type.
              ReportDBElement dbElement = (ReportDBElement)Utility.GetSafeInt( reader["ReportComponentID"] );
              ReportElement? elementMapped = MapDBElementToContractElement( dbElement );

              if ( elementMapped.HasValue )
              {
                component.Component = elementMapped.Value;

                components.Add( component );
              }
              else
              {
                throw new System.Exception( string.Format( "Unable to map database report element to contract report element, elementID: {0}", (int)dbElement ) );
              }
              if (translatedComponentNames.ContainsKey(component.Component))
              {
                component.TranslatedComponentName = translatedComponentNames[component.Component];
              }
            }
          }
        }
      }
      catch ( System.Exception ex )
      {
        // Failures from the procedure, a column read or either mapping all arrive here under this
        // one message, with the original as the inner exception.
        throw new EncoreExceptions.DataAccessException( "Could not retrieve all the report components", ex );
      }
      finally
      {
        DBEncore.Disconnect();
      }

      return components;
    }

    /// <summary>
    /// Gets feature enabled
    /// </summary>
    public bool GetFeatureEnabled( string feature )
    {
      // No database access and no Disconnect happen here; the answer comes entirely from
      // Features.Feature.IsEnabled for the given feature name.
      return Features.Feature.IsEnabled( feature );
    }
  }
}
