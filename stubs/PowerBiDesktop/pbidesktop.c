/* Stands in for the report designer (PBIDesktop) and its local tabular engine (msmdsrv), hosts these machines lack:
 * the processes the add-in's PowerBiLocator looks for. One file, built under both names; the name run chooses.
 *   PBIDesktop <report.pbix> [port]    opens the report: makes a workspace for it under the workspace root (the
 *       ANALYSIS_WORKSPACES variable, else the folder the add-in scans), starts the engine there as its child
 *       (msmdsrv beside it), prints the engine's data folder and runs until stopped, stopping the engine with it.
 *   msmdsrv -s <data folder> [-p port]  the engine: writes its port (the one given, else one from its process id)
 *       to msmdsrv.port.txt in the folder, where the tabular engine stand-in finds its database, and runs until
 *       stopped. It listens on no port: the stand-in reaches the database through the folder. */
#include <limits.h>
#include <signal.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/prctl.h>
#include <sys/stat.h>
#include <sys/wait.h>
#include <unistd.h>

static pid_t engine;

static void stop(int sig) { if (engine > 0) kill(engine, SIGTERM); _exit(0); }

static void make_folders(char *path)
{
    for (char *p = path + 1; *p; p++)
        if (*p == '/') { *p = 0; mkdir(path, 0755); *p = '/'; }
    mkdir(path, 0755);
}

int main(int argc, char **argv)
{
    char self[PATH_MAX] = "";
    ssize_t n = readlink("/proc/self/exe", self, sizeof self - 1);
    if (n > 0) self[n] = 0;
    char *name = strrchr(self, '/') ? strrchr(self, '/') + 1 : self;
    if (strcmp(name, "msmdsrv") == 0) {
        const char *folder = NULL;
        int port = 0;
        for (int i = 1; i + 1 < argc; i++) {
            if (!strcmp(argv[i], "-s")) folder = argv[++i];
            else if (!strcmp(argv[i], "-p")) port = atoi(argv[++i]);
        }
        if (!folder) { fprintf(stderr, "usage: msmdsrv -s <data folder> [-p port]\n"); return 2; }
        if (port <= 0) port = 50000 + getpid() % 10000;
        char file[PATH_MAX];
        snprintf(file, sizeof file, "%s/msmdsrv.port.txt", folder);
        FILE *f = fopen(file, "w");
        if (!f) { perror(file); return 1; }
        fprintf(f, "%d", port);
        fclose(f);
        for (;;) pause();
    }
    if (argc < 2) { fprintf(stderr, "usage: PBIDesktop <report.pbix> [port]\n"); return 2; }
    char data[PATH_MAX];
    const char *root = getenv("ANALYSIS_WORKSPACES");
    if (root && *root)
        snprintf(data, sizeof data, "%s/AnalysisServicesWorkspace_%d/Data", root, (int)getpid());
    else
        snprintf(data, sizeof data, "%s/AppData/Local/Microsoft/Power BI Desktop/AnalysisServicesWorkspaces/AnalysisServicesWorkspace_%d/Data",
                 getenv("HOME"), (int)getpid());
    make_folders(data);
    strcpy(name, "msmdsrv");
    signal(SIGTERM, stop);
    signal(SIGINT, stop);
    engine = fork();
    if (engine == 0) {
        prctl(PR_SET_PDEATHSIG, SIGTERM); /* the engine ends with its report designer, however that ends */
        execl(self, "msmdsrv", "-s", data, argc > 2 ? "-p" : (char *)NULL, argv[2], (char *)NULL);
        perror(self);
        _exit(1);
    }
    printf("%s\n", data);
    fflush(stdout);
    waitpid(engine, NULL, 0);
    return 0;
}
