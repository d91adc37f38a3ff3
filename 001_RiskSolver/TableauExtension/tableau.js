// Stands in for the dashboard designer's extensions library (the designer serves its own): the page's calls resolve
// at once, outside a dashboard, with no worksheets.
window.tableau = {
  extensions: {
    initializeAsync: function () { return Promise.resolve(); },
    dashboardContent: { dashboard: { worksheets: [] } }
  }
};
