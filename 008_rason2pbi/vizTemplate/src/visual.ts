/*
 * The visual for a model file. rason2pbi replaces the quoted config marker below with the
 * model's config (server, token, model, optimization, managed, modelName, displayName) and adds
 * one data role per datasource column. The visual lists the fields bound to those roles and the
 * rows it received for them.
 */
"use strict";

import powerbi from "powerbi-visuals-api";
import "./../style/visual.less";

import IVisual = powerbi.extensibility.visual.IVisual;
import VisualConstructorOptions = powerbi.extensibility.visual.VisualConstructorOptions;
import VisualUpdateOptions = powerbi.extensibility.visual.VisualUpdateOptions;

const config = JSON.parse("%RASON_CONFIG%");

export class Visual implements IVisual {
    private target: HTMLElement;

    constructor(options: VisualConstructorOptions) {
        this.target = options.element;
        this.target.className = "rason-visual";
    }

    public update(options: VisualUpdateOptions) {
        const table = options.dataViews && options.dataViews[0] && options.dataViews[0].table;
        const columns = table ? table.columns.map(c => c.displayName) : [];
        const rows = table ? table.rows.length : 0;
        this.target.textContent = (config.displayName || "Model") + " (" +
            (config.optimization ? "optimization" : "simulation") + "): " +
            rows + " rows of " + (columns.length ? columns.join(", ") : "no fields");
    }
}
