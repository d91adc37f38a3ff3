/*
 * The visual for a fitted model. rason2pbi writes this file as src/visual.ts and replaces the
 * quoted config marker below with the model's config (server, token, modelName, displayName,
 * target, featureRoles, featureNames), adding one data role per feature. The visual lists the
 * features bound to those roles and the rows it received for them.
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
        const bound = table ? table.columns.map(c => c.displayName) : [];
        const rows = table ? table.rows.length : 0;
        this.target.textContent = (config.displayName || config.modelName) + " scores " +
            config.target + " from " + bound.length + " of " + config.featureNames.length +
            " features: " + rows + " rows";
    }
}
