/*
 * Calls a caller-supplied shutdown handler when the last Outlook explorer or inspector window
 * closes. The constructor hooks the Close event of every window open at that moment and keeps each
 * one in eventSinks, so each hooked object stays referenced. Windows opened later are not hooked.
 * Each Close handler checks the remaining window counts, and HandleShutdown drops the references
 * and forces a collection before the handler runs.
 */
using System;
using System.Collections;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace PrineVio
{
  public class EventListener
  {
    public delegate void Shutdown();

    private Outlook.Application application;
    private Outlook.Explorers explorers;
    private Outlook.Inspectors inspectors;
    private ArrayList eventSinks;

    private Shutdown shutdownHandlerDelegate;

    public EventListener(Outlook.Application application, Shutdown shutdownHandler)
    {
      this.application = application;
      this.shutdownHandlerDelegate = shutdownHandler;
      explorers = application.Explorers;
      inspectors = application.Inspectors;
      eventSinks = new ArrayList();

      // Hook the Close event of each open explorer and inspector.
      foreach (Outlook.Explorer explorer in explorers)
      {
        ((Outlook.ExplorerEvents_10_Event)explorer).Close += new Outlook.ExplorerEvents_10_CloseEventHandler(Explorer_Close);
        eventSinks.Add(explorer);
      }
      foreach (Outlook.Inspector inspector in inspectors)
      {
        ((Outlook.InspectorEvents_10_Event)inspector).Close += new Outlook.InspectorEvents_10_CloseEventHandler(Inspector_Close);
        eventSinks.Add(inspector);
      }
    }

    public void Explorer_Close()
    {
      // The closing explorer is still counted while its Close event runs, so a count of 1 means it
      // is the last. For example, one explorer and zero inspectors triggers shutdown.
      if (application.Explorers.Count <= 1 && application.Inspectors.Count == 0)
        HandleShutdown();
    }

    public void Inspector_Close()
    {
      // The same rule applies from the inspector side: zero explorers plus this closing inspector
      // means no Outlook window remains.
      if (application.Explorers.Count == 0 && application.Inspectors.Count <= 1)
        HandleShutdown();
    }

    private void HandleShutdown()
    {
      // Release Outlook event objects.
      application = null;
      explorers = null;
      inspectors = null;
      eventSinks.Clear();
      GC.Collect();
      GC.WaitForPendingFinalizers();

      // Invoke the shutdown handler.
      shutdownHandlerDelegate();
    }
  }
}
